/*
 * Base for observer messages: keeps a set of subscribers and lets subclasses deliver a call to
 * each through SendAll. Delivery iterates a snapshot rebuilt only after the set changes, so
 * subscribing or unsubscribing during a send leaves the running loop intact and takes effect on
 * the next send.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message.
	/// Used in observer pattern
	/// </summary>
	public class Message  
	{
		protected HashSet<ISubscriber> _subscribersCopy = null;
		protected HashSet<ISubscriber> _subscribers = new HashSet<ISubscriber>();
		/// <summary>
		/// Starts true so the first SendAll builds the snapshot; every change sets it again.
		/// </summary>
		protected bool _dirtyState = true;

		#region Methods	
		public void Subscribe(ISubscriber subscriber)
		{
			_dirtyState = true;
			_subscribers.Add(subscriber);
		}

		public void Unsubscribe(ISubscriber subscriber)
		{
			_dirtyState = true;
			_subscribers.Remove(subscriber);
		}

		public void UnsubscribeAll()
		{
			_dirtyState = true;
			_subscribers.Clear();
		}

		protected void SendAll(Action<ISubscriber> sendMessage)
		{
			if (_subscribers.Count <= 0)
			{
				GameMessenger.Logger.Warn("No subscribers for message {0}", GetType().ToString());
			}

			if (_dirtyState)
			{
				_subscribersCopy = new HashSet<ISubscriber>(_subscribers);
				_dirtyState = false;
			}

			foreach(var subscriber in _subscribersCopy)
			{
				sendMessage.Invoke(subscriber);
			}
		}
		#endregion

		/// <summary>
		/// Subscriber interface
		/// </summary>
		public interface ISubscriber 
		{
		}
	}
}
