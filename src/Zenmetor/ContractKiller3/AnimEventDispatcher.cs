/*
 * Passes an animation event callback on to subscribers of AnimEvent; with no subscribers nothing
 * happens.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(Animation))]
	public class AnimEventDispatcher : MonoBehaviour
	{ 
		public event Action AnimEvent;
		
		public void OnAnimationEvent()
		{
			if (AnimEvent != null)
				AnimEvent();
		}
	}
}
