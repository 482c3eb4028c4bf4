/*
 * Moving-while-shooting mode. Activation requests animator mode 3, starts a trajectory that also
 * receives the targeter, enables look-at and raises the grip's firing layer. Each Tick turns the
 * last frame's horizontal displacement into sideward and forward blend values relative to facing.
 * While firing, Tick calls the shot callback once per loop of the firing state. Arrival calls
 * onArrival; deactivation stops firing, lowers the firing layer and look-at, and returns root
 * motion to animation.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_MotionShooting : HumanoidModel.IMode, IHumanoidMotionShootingModel
    {
        private HumanoidModel_MotionShooting.Parameters _currentParameters;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public HumanoidModel_MotionShooting(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }

        private Vector3 _previousFramePos;

        private Action _onShot;
        private float _nextShotNormalizedTime;

        public struct Parameters
        {
            public Vector3[] trajectory;
            public Func<Vector3> targeter;
            public Action onArrival;
            public WeaponGrip grip;

        }

        private static readonly int MOTIONSHOOTING_MODE = 3;

        private static int MOTIONSHOOTING_TRIGGER = Animator.StringToHash("TriggerMotionShooting");

        private static int MOTIONSHOOTING_SIDEWARD_PARAM = Animator.StringToHash("MotionShootingSideward");
        private static int MOTIONSHOOTING_FORWARD_PARAM = Animator.StringToHash("MotionShootingForward");

        private static readonly int FIRING_FLAG = Animator.StringToHash("FlagShootingFiring");

        /// <summary>
        /// Pistol uses layer 3, minigun 5 and every other grip 1. The value is read from the
        /// current parameters, so Deactivate lowers the same layer Activate raised.
        /// </summary>
        private int FIRING_LAYER_INDEX
        {
            get
            {
                switch (_currentParameters.grip)
                {
                    case WeaponGrip.Pistol:
                        return 3;
                    case WeaponGrip.Minigun:
                        return 5;
                    default:
                        return 1;
                }
            }
        }

        private const float FIRING_LAYER_TWEEN_DURATION = 0.2f;

        private const string FIRING_STATE_TAG = "firing";
        /// <summary>
        /// Shot timing schedules the first shot of a firing run at normalized time 0.05 of the
        /// firing state.
        /// </summary>
        private const int ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP = 1;
        private const float FIRING_LOOP_ANIMATION_STATE_LENGTH = 0.2f;
        private const float ACTUAL_SHOT_NORMALIZED_TIME_OFFSET = .05f;
        private const float LOOK_AT_TWEEN_DURATION = 0.25f;

        public string Tag
        {
            get { return "motion_shooting"; }
        }

        public void Activate(object parameters)
        {
            Assertion.Check(parameters is Parameters);
            _currentParameters = (Parameters) parameters;

            _animatorTools.animator.SetInteger("RequestedMode", MOTIONSHOOTING_MODE);
            _animatorTools.animator.SetInteger("ShootingPose", 2);
            _animatorTools.SetTrigger(MOTIONSHOOTING_TRIGGER);

            // Seeds the previous position so the first Tick measures displacement from here.
            _previousFramePos = _rootMotion.position;

            _rootMotion.SetXZModeTrajectory(_currentParameters.trajectory, _currentParameters.targeter, FinishTrajectory);
            _rootMotion.SetYModePhysics();

            const float lookAtTweenDuration = 0.1f;
            _animatorTools.EnableLookAt(_currentParameters.targeter, lookAtTweenDuration, true);
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);

            _animatorTools.animator.speed = 1.0f;
        }

        public void Deactivate()
        {
            _onShot = null;
            _animatorTools.animator.SetBool(FIRING_FLAG, false);
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);

            _animatorTools.DisableLookAt(LOOK_AT_TWEEN_DURATION);

            _animatorTools.animator.speed = 1.0f;

            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();
        }

        public void Tick()
        {
            Vector3 pos = _rootMotion.position;

            var motionDirection = pos - _previousFramePos;
            motionDirection.y = 0.0f;

            float sideward = 0.0f;
            float forward = 1.0f;

            // Standing still leaves pure forward (sideward 0, forward 1). Example: facing +Z and
            // moving +X, right is (1,0,0), so sideward is 1 and forward 0.
            if (motionDirection.sqrMagnitude > float.Epsilon)
            {
                motionDirection.Normalize();
                var forwardRef = _rootMotion.direction;
                var right = -1 * Vector3.Cross(forwardRef, Vector3.up);
                sideward = Vector3.Dot(right, motionDirection);
                forward = Vector3.Dot(forwardRef, motionDirection);
            }

            _animatorTools.animator.SetFloat(MOTIONSHOOTING_SIDEWARD_PARAM, sideward);
            _animatorTools.animator.SetFloat(MOTIONSHOOTING_FORWARD_PARAM, forward);

            _previousFramePos = pos;

            if (_onShot != null)
            {
                var info = _animatorTools.animator.GetCurrentAnimatorStateInfo(FIRING_LAYER_INDEX);
                // Animator normalizedTime keeps counting across loops, so raising the threshold by
                // 1 gives one shot per loop at 0.05, 1.05, 2.05 and so on.
                if (info.IsTag(FIRING_STATE_TAG) && (info.normalizedTime > _nextShotNormalizedTime))
                {
                    _onShot();
                    _nextShotNormalizedTime += 1f;
                }
            }
        }

        private void FinishTrajectory(bool finished)
        {
            if (finished)
            {
                if (_currentParameters.onArrival != null)
                {
                    _currentParameters.onArrival();
                }
            }
        }

        /// <summary>
        /// Stops shot callbacks and clears the firing flag; the firing layer stays raised until
        /// Deactivate.
        /// </summary>
        public void StartIdle()
        {
            _onShot = null;
            _animatorTools.animator.SetBool(FIRING_FLAG, false);
            _animatorTools.animator.speed = 1f;
        }

        /// <summary>
        /// The shot callback is replaced on every call. The first-shot threshold is reset only when
        /// firing was off, so calling this again during a burst keeps the shot count going.
        /// </summary>
        public void StartFiring(float shotInterval, Action onShot)
        {
            _onShot = onShot;
            if (_animatorTools.animator.GetBool(FIRING_FLAG) == false)
            {
                _nextShotNormalizedTime = ACTUAL_SHOT_NORMALIZED_TIME_OFFSET;
                _animatorTools.animator.SetBool(FIRING_FLAG, true);
            }
        }
    }
}
