/*
 * Plays the player's leave-node animation and reports when it has finished. StartLeaveNode
 * subscribes to the animation behaviour's transition-end event and sets the leave action. When a
 * transition tagged motion ends, OnTransitionEnded unsubscribes, resets the action and calls the
 * stored callback once. Init must run first, because it fetches the animation behaviour.
 */
using System;
using UnityEngine;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class PlayerLeaveNodeBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private const int LEAVE_ACTION_ID = 50;
		private static readonly int TAG_MOTION = Animator.StringToHash("motion");

		private AnimationBehaviour _animationBehaviour;
		private Action _onLeft;

		public bool leavingInProgress { get; private set; }

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			Assertion.Check(actor is ICharacterAnimation);
			_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
		}

		public override void Cleanup()
		{
			// Unsubscribes only when a leave is running, since the handler is attached only for
			// that time.
			if (leavingInProgress)
			{
				_animationBehaviour.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
			}
			leavingInProgress = false;
			_onLeft = null;
			_animationBehaviour = null;
			base.Cleanup();
		}

		public void StartLeaveNode(PlayerNode fromNode, PlayerNode toNode, Action onLeft, PlayerNodeLink link)
		{
			// Without both nodes, the callback runs at once and no animation plays.
			if (fromNode == null || toNode == null)
			{
				onLeft();
				return;
			}

			_onLeft = onLeft;
			leavingInProgress = true;
			_animationBehaviour.baseLayerTransitionTagEventEnd += OnTransitionEnded;
			_animationBehaviour.BaseLayerAction = LEAVE_ACTION_ID;
		}

		private void OnTransitionEnded(int tagID)
		{
			if (tagID != TAG_MOTION)
			{
				return;
			}

			_animationBehaviour.baseLayerTransitionTagEventEnd -= OnTransitionEnded;
			_animationBehaviour.BaseLayerAction = 0;
			leavingInProgress = false;

			// The field is cleared before the call, so a StartLeaveNode made from inside the
			// callback keeps its own new callback.
			var onLeft = _onLeft;
			_onLeft = null;
			onLeft.InvokeEvent();
		}
	}
}
