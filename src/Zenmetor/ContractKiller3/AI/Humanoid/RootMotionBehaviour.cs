/*
 * Positions the character itself in OnAnimatorMove instead of letting the Animator apply root
 * motion, mixing animator deltas with the chosen modes. Horizontally it follows animation deltas,
 * pins to a fixed point, or walks a list of points. Vertically it adds the animation's y delta,
 * follows trajectory heights, or leaves y alone for physics. Every XZ setter first interrupts a
 * pending trajectory and calls its onFinished with false; a completed trajectory pins the
 * character at the last point and calls onFinished with true.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public class RootMotionBehaviour : MonoBehaviour, IRootMotion
	{
		private Animator _animator;

		private Vector3[] _points;
		private int _segment;
		private Action<bool> _onFinished;
		private Func<Vector3> _targeter;
		/// <summary>
		/// When true, a root-motion step uses only the horizontal part of the animator delta.
		/// StartTrajectory resets it to true, which is why one overload sets it afterwards.
		/// </summary>
		private bool _projectDelta = true;
		private float _matchRotationDistance;
		private Vector3 _targetDirection;
		private float _duration;
		private float _speed;
		private MatchTargetCurve _curve;
		private float _curveTime;
		private Vector3 _curveStartPosition;
		private Quaternion _curveStartRotation;

		private Vector3 _fixedPoint;
		private Quaternion? _fixedOrientation;

		public RootMotionModeXZ ModeXZ { get; private set; }
		public RootMotionModeY ModeY { get; private set; }

		public Vector3 position
		{
			get { return transform.position; }
		}

		public Vector3 direction
		{
			get { return transform.forward; }
		}

		private void Awake()
		{
			_animator = GetComponentInChildren<Animator>();
		}

		public float GetDistanceToTarget()
		{
			switch (ModeXZ)
			{
				case RootMotionModeXZ.ByTrajectory:
					// Gives the horizontal path length still to walk, the flat distance to the
					// point in fixed-point mode, and 0 when animation drives XZ.
					return _points == null ? 0f : RemainingLength();
				case RootMotionModeXZ.ByFixedPoint:
					return Flat(_fixedPoint - transform.position).magnitude;
				default:
					return 0f;
			}
		}

		public void SetXZModeAnimation()
		{
			Interrupt();
			ModeXZ = RootMotionModeXZ.ByAnimation;
		}

		public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished)
		{
			StartTrajectory(trajectoryPoints, onFinished, null, 0f, transform.forward, 0f, null);
		}

		public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Func<Vector3> targeter, Action<bool> onFinished)
		{
			StartTrajectory(trajectoryPoints, onFinished, targeter, 0f, transform.forward, 0f, null);
		}

		public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, bool projectDeltaToTrajectory, Func<Vector3> targeter, float matchRotationDistance, Vector3 targetDirection)
		{
			StartTrajectory(trajectoryPoints, onFinished, targeter, matchRotationDistance, targetDirection, 0f, null);
			_projectDelta = projectDeltaToTrajectory;
		}

		public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, float time)
		{
			StartTrajectory(trajectoryPoints, onFinished, null, 0f, targetDirection, time, null);
		}

		public void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve)
		{
			StartTrajectory(trajectoryPoints, onFinished, null, 0f, targetDirection, 0f, weightCurve);
		}

		public void SetXZModeTrajectory(Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve)
		{
			// Reuses the end of the current trajectory as the single target, or the current
			// position if there is none.
			var target = _points != null && _points.Length > 0 ? _points[_points.Length - 1] : transform.position;
			StartTrajectory(new[] { target }, onFinished, null, 0f, targetDirection, 0f, weightCurve);
		}

		public void SetXZModeFixedPoint(Vector3 point)
		{
			Interrupt();
			ModeXZ = RootMotionModeXZ.ByFixedPoint;
			_fixedPoint = point;
			// Without an orientation, the rotation is left as it is while pinned.
			_fixedOrientation = null;
		}

		public void SetXZModeFixedPoint(Vector3 point, Quaternion orientation)
		{
			SetXZModeFixedPoint(point);
			_fixedOrientation = orientation;
		}

		public void SetYModeAnimation()
		{
			ModeY = RootMotionModeY.ByAnimation;
		}

		public void SetYModePhysics()
		{
			ModeY = RootMotionModeY.ByPhysics;
		}

		public void SetYModeTrajectory()
		{
			ModeY = RootMotionModeY.ByTrajectory;
		}

		private void StartTrajectory(Vector3[] points, Action<bool> onFinished, Func<Vector3> targeter, float matchRotationDistance, Vector3 targetDirection, float duration, MatchTargetCurve curve)
		{
			Interrupt();
			ModeXZ = RootMotionModeXZ.ByTrajectory;
			_points = points;
			_segment = 0;
			_onFinished = onFinished;
			_targeter = targeter;
			_projectDelta = true;
			_matchRotationDistance = matchRotationDistance;
			_targetDirection = Flat(targetDirection);
			_duration = duration;
			// A fixed duration turns the path into a constant speed: 6 m of path over 2 s gives 3
			// m/s, which is 0.06 m in a 0.02 s frame. With duration 0 the step comes from root
			// motion instead.
			_speed = duration > 0f ? RemainingLength() / duration : 0f;
			_curve = curve;
			_curveTime = 0f;
			_curveStartPosition = transform.position;
			_curveStartRotation = transform.rotation;
		}

		private void Interrupt()
		{
			var onFinished = _onFinished;
			_onFinished = null;
			onFinished.InvokeEvent(false);
		}

		private void Finish()
		{
			var end = _points[_points.Length - 1];
			// Keeps the current height and rotation. The Interrupt inside finds no callback,
			// because both callers clear _onFinished first, so no false is reported.
			SetXZModeFixedPoint(new Vector3(end.x, transform.position.y, end.z), transform.rotation);
		}

		private void OnAnimatorMove()
		{
			Vector3 delta = _animator != null ? _animator.deltaPosition : Vector3.zero;
			Quaternion deltaRotation = _animator != null ? _animator.deltaRotation : Quaternion.identity;
			Vector3 pos = transform.position;

			switch (ModeXZ)
			{
				case RootMotionModeXZ.ByAnimation:
					pos.x += delta.x;
					pos.z += delta.z;
					transform.rotation = deltaRotation * transform.rotation;
					break;
				case RootMotionModeXZ.ByFixedPoint:
					pos.x = _fixedPoint.x;
					pos.z = _fixedPoint.z;
					if (_fixedOrientation.HasValue)
					{
						transform.rotation = _fixedOrientation.Value;
					}
					break;
				case RootMotionModeXZ.ByTrajectory:
					pos = MoveOnTrajectory(pos, delta);
					break;
			}

			// For ByPhysics and ByTrajectory, pos.y is not changed here apart from what
			// MoveOnTrajectory set.
			if (ModeY == RootMotionModeY.ByAnimation)
			{
				pos.y += delta.y;
			}
			transform.position = pos;

			// Curve moves finish inside MoveByCurve instead. The callback is taken before Finish
			// so that the mode switch inside Finish doesn't report false.
			if (ModeXZ == RootMotionModeXZ.ByTrajectory && _curve == null && _segment >= _points.Length)
			{
				var onFinished = _onFinished;
				_onFinished = null;
				Finish();
				onFinished.InvokeEvent(true);
			}
		}

		private Vector3 MoveOnTrajectory(Vector3 pos, Vector3 delta)
		{
			if (_curve != null)
			{
				return MoveByCurve(pos);
			}

			float step = _duration > 0f ? _speed * Time.deltaTime : (_projectDelta ? Flat(delta).magnitude : delta.magnitude);
			Vector3 tangent = transform.forward;
			// Consumes whole segments while the step reaches them. From (0,0,0) toward (1,0,0) and
			// then (1,0,3) with step 2, the first point is reached with 1 left over, then the
			// character moves 1 toward the second point and ends at (1,y,1).
			while (_segment < _points.Length)
			{
				Vector3 target = _points[_segment];
				Vector3 toTarget = Flat(target - pos);
				float distance = toTarget.magnitude;
				if (distance > Mathf.Epsilon)
				{
					tangent = toTarget / distance;
				}
				if (distance > step)
				{
					pos += tangent * step;
					if (ModeY == RootMotionModeY.ByTrajectory)
					{
						// The height moves the same fraction of the way as the horizontal step.
						pos.y = Mathf.Lerp(pos.y, target.y, step / distance);
					}
					break;
				}
				pos.x = target.x;
				pos.z = target.z;
				if (ModeY == RootMotionModeY.ByTrajectory)
				{
					pos.y = target.y;
				}
				step -= distance;
				_segment++;
			}

			Vector3 look = tangent;
			// Facing priority is the targeter first, then the target direction when a duration is
			// set or the remaining path is shorter than the match distance, and otherwise the path
			// tangent. A match distance of 0 never applies the target direction by itself.
			if (_targeter != null)
			{
				look = Flat(_targeter() - pos);
			}
			else if (_targetDirection.sqrMagnitude > Mathf.Epsilon && (_duration > 0f || RemainingLength() < _matchRotationDistance))
			{
				look = _targetDirection;
			}
			if (look.sqrMagnitude > Mathf.Epsilon)
			{
				transform.rotation = Quaternion.LookRotation(look.normalized);
			}
			return pos;
		}

		private Vector3 MoveByCurve(Vector3 pos)
		{
			_curveTime += Time.deltaTime;
			// A zero-length curve finishes on the first frame; with timeLength 0.5, t is 0.5 after
			// 0.25 s.
			float t = _curve.timeLength > 0f ? Mathf.Clamp01(_curveTime / _curve.timeLength) : 1f;
			// Only the last point is used, so intermediate points are ignored on a curve move.
			Vector3 target = _points[_points.Length - 1];
			Vector3 lerped = Vector3.Lerp(_curveStartPosition, target, _curve.curveTransition != null ? _curve.curveTransition.Evaluate(t) : t);
			pos.x = lerped.x;
			pos.z = lerped.z;
			if (_targetDirection.sqrMagnitude > Mathf.Epsilon)
			{
				float r = _curve.curveRotation != null ? _curve.curveRotation.Evaluate(t) : t;
				transform.rotation = Quaternion.Slerp(_curveStartRotation, Quaternion.LookRotation(_targetDirection.normalized), r);
			}
			if (t >= 1f)
			{
				var onFinished = _onFinished;
				_onFinished = null;
				_curve = null;
				// The switch to fixed-point mode inside Finish keeps the arrival check in
				// OnAnimatorMove from firing a second time.
				_segment = _points.Length;
				transform.position = pos;
				Finish();
				onFinished.InvokeEvent(true);
			}
			return pos;
		}

		private float RemainingLength()
		{
			float length = 0f;
			Vector3 from = transform.position;
			// Measures the horizontal length from the current position through the remaining
			// points: at (0,0,0) with (3,0,4) and then (3,0,10) left, it is 5 + 6 = 11.
			for (int i = _segment; i < _points.Length; i++)
			{
				length += Flat(_points[i] - from).magnitude;
				from = _points[i];
			}
			return length;
		}

		private static Vector3 Flat(Vector3 v)
		{
			return new Vector3(v.x, 0f, v.z);
		}
	}
}
