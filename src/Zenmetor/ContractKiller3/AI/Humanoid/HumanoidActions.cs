/*
 * AtomicAction plays one animator action by setting an integer trigger when it is constructed.
 * Polled through Tick, it reports completion once the layer has entered and then left a state with
 * the given tag. GenericIdleAction applies this to the base layer's idle actions.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public class AtomicAction : IHumanoidAction
	{
		private readonly IAnimatorTools _animatorTools;
		private readonly int _layer;
		private readonly int _stateHash;
		private Action _onComplete;
		private bool _entered;

		public AtomicAction(IAnimatorTools animatorTools, int layer, int stateHash, int triggerHash, int value, Action onComplete)
		{
			_animatorTools = animatorTools;
			_layer = layer;
			_stateHash = stateHash;
			_onComplete = onComplete;
			_animatorTools.SetTrigger(triggerHash, value);
		}

		public void Tick()
		{
			if (_onComplete == null)
			{
				return;
			}
			var animator = _animatorTools.animator;
			// A transition into the tagged state already counts as being in it, so a short state
			// is not missed; tag hashes are compared, not state names.
			bool inState = animator.GetCurrentAnimatorStateInfo(_layer).tagHash == _stateHash
				|| (animator.IsInTransition(_layer) && animator.GetNextAnimatorStateInfo(_layer).tagHash == _stateHash);
			if (inState)
			{
				_entered = true;
			}
			else if (_entered)
			{
				var onComplete = _onComplete;
				_onComplete = null;
				onComplete();
			}
		}

		public void Abort()
		{
			// Drops the callback, so later calls to Tick do nothing.
			_onComplete = null;
		}
	}

	public class GenericIdleAction : AtomicAction
	{
		private static readonly int IDLE_ACTION_TAG = Animator.StringToHash("idle_action");
		private static readonly int IDLE_ACTION_PARAM = Animator.StringToHash("IdleAction");

		public GenericIdleAction(IAnimatorTools animatorTools, int actionId, Action onComplete)
			: base(animatorTools, 0, IDLE_ACTION_TAG, IDLE_ACTION_PARAM, actionId, onComplete)
		{
		}
	}
}
