/*
 * Smooths animator changes over time for AI humanoids. Layer weights and the look-at weight move
 * toward their targets in Update, integer value triggers are reset to 0 in LateUpdate, and
 * OnAnimatorIK applies the look-at. Speeds are given as the time needed to cover a change of 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public class AnimatorTools : MonoBehaviour, IAnimatorTools
	{
		public static bool DISABLE = false;

		private const float STRONG_BODY_WEIGHT = 0.6f;
		private const float WEAK_BODY_WEIGHT = 0.2f;

		private readonly Dictionary<int, float> _layerTargets = new Dictionary<int, float>();
		private readonly Dictionary<int, float> _layerSpeeds = new Dictionary<int, float>();
		private readonly List<int> _valueTriggers = new List<int>();

		private Func<Vector3> _lookAtTarget;
		private float _lookAtWeight;
		private float _lookAtTargetWeight;
		private float _lookAtSpeed;
		private float _bodyWeight;

		public Animator animator { get; private set; }

		private void Awake()
		{
			animator = GetComponentInChildren<Animator>();
		}

		public void SetTrigger(int parameterHash)
		{
			animator.SetTrigger(parameterHash);
		}

		public void SetTrigger(int parameterHash, int value)
		{
			animator.SetInteger(parameterHash, value);
			// Recorded so that LateUpdate zeroes the integer after this frame's animator update,
			// which makes it act as a one-frame trigger.
			if (!_valueTriggers.Contains(parameterHash))
			{
				_valueTriggers.Add(parameterHash);
			}
		}

		public void TweenLayerWeight(int layer, float target, float timeFor01)
		{
			// A non-positive time applies the weight at once and cancels any tween running on that
			// layer.
			if (timeFor01 <= 0f)
			{
				animator.SetLayerWeight(layer, target);
				_layerTargets.Remove(layer);
				return;
			}
			_layerTargets[layer] = target;
			// A timeFor01 of 0.25 gives 4 per second, so a move from 0 to 0.5 takes 0.125 s.
			_layerSpeeds[layer] = 1f / timeFor01;
		}

		public void EnableLookAt(Func<Vector3> LookAtTarget, float timeFor01, bool strong)
		{
			_lookAtTarget = LookAtTarget;
			_lookAtTargetWeight = 1f;
			_lookAtSpeed = timeFor01 > 0f ? 1f / timeFor01 : float.MaxValue;
			// OnAnimatorIK scales the body weight by the current look weight: strong at look
			// weight 0.5 gives 0.3.
			_bodyWeight = strong ? STRONG_BODY_WEIGHT : WEAK_BODY_WEIGHT;
		}

		public void DisableLookAt(float timeFor01)
		{
			_lookAtTargetWeight = 0f;
			_lookAtSpeed = timeFor01 > 0f ? 1f / timeFor01 : float.MaxValue;
		}

		private void Update()
		{
			// The keys are copied because finished tweens are removed inside the loop.
			foreach (var layer in new List<int>(_layerTargets.Keys))
			{
				float target = _layerTargets[layer];
				float weight = Mathf.MoveTowards(animator.GetLayerWeight(layer), target, _layerSpeeds[layer] * Time.deltaTime);
				animator.SetLayerWeight(layer, weight);
				if (Mathf.Approximately(weight, target))
				{
					_layerTargets.Remove(layer);
				}
			}
			_lookAtWeight = Mathf.MoveTowards(_lookAtWeight, _lookAtTargetWeight, _lookAtSpeed * Time.deltaTime);
		}

		private void LateUpdate()
		{
			foreach (var hash in _valueTriggers)
			{
				animator.SetInteger(hash, 0);
			}
			_valueTriggers.Clear();
		}

		private void OnAnimatorIK(int layerIndex)
		{
			// Unity calls this only for animator layers with IK enabled; the static DISABLE turns
			// the look-at off for every instance.
			if (DISABLE || _lookAtTarget == null || _lookAtWeight <= 0f)
			{
				animator.SetLookAtWeight(0f);
				return;
			}
			animator.SetLookAtWeight(_lookAtWeight, _bodyWeight * _lookAtWeight);
			animator.SetLookAtPosition(_lookAtTarget());
		}
	}
}
