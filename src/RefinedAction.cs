/*
 * Binds one data object to a callback; Delegate passes that object to it.
 */
using UnityEngine;
using System;

public class RefinedAction
{
	private object data;
	private Action<object> del;

	public RefinedAction(object data, Action<object> del)
	{
		this.data = data;
		this.del = del;
	}

    public void Delegate()
    {
		del(data);
	}
};
