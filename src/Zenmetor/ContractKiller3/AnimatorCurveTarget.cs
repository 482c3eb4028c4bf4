/*
 * Curve-driven form of AnimatorTarget. Match attaches it and loads a MatchTargetCurve asset by
 * animation name. Each animator move then places the object along the straight line from source to
 * target, using one curve's value, and turns it by the other curve's value. Both rotations keep
 * only their yaw. On exit the object snaps to the exact target before the base class removes the
 * component.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AnimatorCurveTarget : AnimatorTarget
	{
		private const string MATCH_TARGET_CURVE_PATH = "MatchTargeting/";

		MatchTargetCurve _matchTargetCurve;
		bool _withMinRotation;

		public static void Match(Animator animator, Vector3 targetPos, Quaternion targetRot, string animName)
		{
			AnimatorCurveTarget target = animator.gameObject.AddComponent<AnimatorCurveTarget>();

			//Assign set of position and rotation
			target._matchTargetCurve = Utils.Load(MATCH_TARGET_CURVE_PATH + animName) as MatchTargetCurve;
			target._sourcePos = animator.transform.position;
			target._targetPos = targetPos;
			// Only yaw is kept, so a source rotation of (10, 90, 5) becomes (0, 90, 0).
			float sourceRot = animator.transform.rotation.eulerAngles.y;
			target._sourceRot = Quaternion.Euler(0, sourceRot, 0);
			float targetRotation = targetRot.eulerAngles.y;
			target._targetRot = Quaternion.Euler(0, targetRotation, 0);
			// The timer length comes from the asset, not from the caller.
			target._duration = target._matchTargetCurve.timeLength;
			target._time = 0;
		}
		
		protected override void OnAnimatorMove()
		{
			float transitionPercentage = _matchTargetCurve.curveTransition.Evaluate(_time / _duration);
			float rotationPercentage = _matchTargetCurve.curveRotation.Evaluate(_time / _duration);

			Vector3 direct = (_targetPos - _sourcePos).normalized;
			float distance = (_targetPos - _sourcePos).magnitude;

			// At a curve value of 0.5 on a 4-unit path, the object sits 2 units from the source.
			transform.position = _sourcePos + direct * distance * transitionPercentage;
			transform.rotation = Quaternion.Slerp(_sourceRot, _targetRot, rotationPercentage);
		}

		protected override void OnExit()
		{
			// Snapping closes any gap left by the curves' final values.
			transform.position = _targetPos;
			transform.rotation = _targetRot;
			
			base.OnExit();
		}
	}
}
