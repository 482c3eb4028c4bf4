/*
 * Wraps the actor's Animator for other behaviours: it raises events when the base layer enters or
 * leaves a transition, fires one-shot callbacks when float parameters cross 0.5, and keeps a stack
 * of saved animator speeds. Init finds the Animator in the actor's children, and each Update polls
 * transitions first, then watches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	[Serializable]
	public class AnimationBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour
	{
		private const int BASE_LAYER = 0;
		private const float PARAMETER_THRESHOLD = 0.5f;
		private static readonly int ACTION_PARAM_ID = Animator.StringToHash("action");

		public Transform rightHandTransform;
		public Transform spineTransform;

		private class ParameterWatch
		{
			public int parameter;
			public bool high;
			public Action callback;
		}

		private readonly List<ParameterWatch> _watches = new List<ParameterWatch>();
		/// <summary>
		/// Each push saves the speed it replaces, so popping restores speeds in reverse order;
		/// Cleanup clears the stack without restoring any speed.
		/// </summary>
		private readonly Stack<float> _speedStack = new Stack<float>();
		private int _currentTag;
		private int _transitionTag;
		private bool _inTransition;

		public event Action<int> baseLayerTransitionTagEventStart;
		public event Action<int> baseLayerTransitionTagEventEnd;

		public Animator animator { get; private set; }

		public int BaseLayerAction
		{
			get { return animator.GetInteger(ACTION_PARAM_ID); }
			set { animator.SetInteger(ACTION_PARAM_ID, value); }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			animator = actor.GetComponentInChildren<Animator>();
			AddToUpdateQue();
		}

		public override void Cleanup()
		{
			_watches.Clear();
			_speedStack.Clear();
			base.Cleanup();
		}

		public void AddParameterWatch(int parameter, Action callback)
		{
			_watches.Add(new ParameterWatch { parameter = parameter, high = true, callback = callback });
		}

		public void AddLowLevelParameterWatch(int parameter, Action callback)
		{
			_watches.Add(new ParameterWatch { parameter = parameter, high = false, callback = callback });
		}

		public void StopParameterWatch(int parameter)
		{
			_watches.RemoveAll(w => w.parameter == parameter);
		}

		public void PushAnimatorSpeed(float speed)
		{
			_speedStack.Push(animator.speed);
			animator.speed = speed;
		}

		public void PopAnimatorSpeed()
		{
			if (_speedStack.Count > 0)
			{
				animator.speed = _speedStack.Pop();
			}
		}

		public void ResetAnimatorSpeed()
		{
			// Leaves the speed from before the first push: at speed 1, pushing 0.5 then 0 and then
			// resetting ends at 1.
			while (_speedStack.Count > 0)
			{
				animator.speed = _speedStack.Pop();
			}
		}

		public override void Update()
		{
			if (animator == null)
			{
				return;
			}
			UpdateTransitions();
			UpdateWatches();
		}

		private void UpdateTransitions()
		{
			bool inTransition = animator.IsInTransition(BASE_LAYER);
			// Edge-triggered: Start fires once with the tag of the state being entered, and End
			// fires once with the tag of the state reached.
			if (inTransition && !_inTransition)
			{
				_inTransition = true;
				_transitionTag = animator.GetNextAnimatorStateInfo(BASE_LAYER).tagHash;
				baseLayerTransitionTagEventStart.InvokeEvent(_transitionTag);
			}
			else if (!inTransition && _inTransition)
			{
				_inTransition = false;
				_currentTag = animator.GetCurrentAnimatorStateInfo(BASE_LAYER).tagHash;
				baseLayerTransitionTagEventEnd.InvokeEvent(_currentTag);
			}
		}

		private void UpdateWatches()
		{
			// Iterates over a copy so callbacks may add or remove watches; when Remove returns
			// false, the watch was already dropped by an earlier callback in this pass and is
			// skipped.
			foreach (var watch in _watches.ToArray())
			{
				float value = animator.GetFloat(watch.parameter);
				// Each watch fires at most once and is then removed; a value of exactly 0.5 counts
				// as low.
				if ((value > PARAMETER_THRESHOLD) == watch.high && _watches.Remove(watch))
				{
					watch.callback();
				}
			}
		}
	}
}
