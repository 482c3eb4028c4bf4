/*
 * Moves an animated object from its current pose to a target over a set time. Match adds the
 * component and records the start pose, the target and the duration. Update advances the clock,
 * and once the clock reaches the duration, OnExit removes the component. Meanwhile OnAnimatorMove
 * sets position and rotation directly, in place of root motion.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AnimatorTarget : MonoBehaviour
	{
		protected Vector3 _sourcePos;
		protected Vector3 _targetPos;
		protected Quaternion _sourceRot;
		protected Quaternion _targetRot;
		protected float _duration;
		protected float _time;

		public static void Match(Animator animator, Vector3 targetPos, Quaternion targetRot, float duration)
		{
			//Add the component that moves the character
			AnimatorTarget target = animator.gameObject.AddComponent<AnimatorTarget>();
			
			//Assign set of position and rotation
			target._sourcePos = animator.transform.position;
			target._targetPos = targetPos;
			target._sourceRot = animator.transform.rotation;
			target._targetRot = targetRot;
			target._duration = duration;
			target._time = 0;
		}
		
		void Update()
		{
			_time += Time.deltaTime;
			
			if (_time >= _duration)
			{
				OnExit();
			}
		}

		protected virtual void OnExit()
		{
			Destroy(this);
		}
		
		/// <summary>
		/// Subclasses override this and OnExit to change the path and the final step.
		/// </summary>
		protected virtual void OnAnimatorMove()
		{
			// Clamped so a late frame can't overshoot: 1.2 s into a 1 s move gives 1.
			float percentage = Mathf.Clamp01(_time / _duration);
			
			transform.position = Vector3.Lerp(_sourcePos, _targetPos, percentage);
			transform.rotation = Quaternion.Slerp(_sourceRot, _targetRot, percentage);
		}
	}
}
