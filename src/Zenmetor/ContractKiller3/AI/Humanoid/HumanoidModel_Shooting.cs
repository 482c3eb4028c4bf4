/*
 * The humanoid's shooting mode. Activate sets the pose and mode parameters on the animator,
 * enables look-at and fades the grip-specific firing layer in. Deactivate undoes these steps. Tick
 * must be called every frame: it advances any running reload action, waits for layer 0 to settle
 * in a state tagged "shooting" and then pins the root, and can turn the root toward a targeter.
 * While firing, it calls the shot callback once per loop of the firing animation. StartFiring sets
 * the animator speed so that one loop lasts exactly the requested shot interval.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_Shooting :
        HumanoidModel.IMode, IHumanoidShootingModel
    {
        private const float FIRING_LAYER_TWEEN_DURATION = 0.2f;
        private const string FIRING_STATE_TAG = "firing";
        /// <summary>
        /// One shot fires per loop, at 5% of the loop's normalized time.
        /// </summary>
        private const int ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP = 1;
        private const float ACTUAL_SHOT_NORMALIZED_TIME_OFFSET = 0.05f;
        private const float LOOK_AT_TWEEN_DURATION = 0.25f;
        /// <summary>
        /// The action id that DoReload passes to GenericIdleAction.
        /// </summary>
        private const int RELOAD_ACTION_ID = 99;

        private static readonly int SHOOTING_POSE_PARAM_ID =
            Animator.StringToHash("ShootingPose");
        /// <summary>
        /// Written to the animator's "RequestedMode" integer to request this mode.
        /// </summary>
        private static readonly int SHOOTING_MODE = 2;
        private static readonly int FIRING_FLAG =
            Animator.StringToHash("FlagShootingFiring");
        
        public struct Parameters
        {
            public ShootingPoses pose;
            public Func<Vector3> targeter;
            public WeaponGrip grip;
        }
        
        /// <summary>
        /// Holds the grip, which selects the firing layer and loop length. Activate must run before
        /// those properties mean anything.
        /// </summary>
        private Parameters _currentParameters;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;
        private bool _transitionPhaseEnded;
        private Action _onShot;
        private Action _onReload;
        private float _nextShotNormalizedTime;
        private bool _isFiring;

        public HumanoidModel_Shooting(
            IAnimatorTools animatorTools,
            IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }
        
        /// <summary>
        /// Animator layer used for firing: Pistol 3, AssaultRifle 1, Minigun 5, anything else 1.
        /// </summary>
        private int FIRING_LAYER_INDEX
        { 
            get 
            {
                switch (_currentParameters.grip)
                {
                    case WeaponGrip.Pistol:
                        return 3;
                    
                    case WeaponGrip.AssaultRifle:
                        return 1;

                    case WeaponGrip.Minigun:
                        return 5;

                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// Real length of one firing loop at speed 1: 2.0 for Minigun, 0.2 for every other grip.
        /// </summary>
        private float FIRING_LOOP_ANIMATION_STATE_LENGTH
        {
            get 
            {
                switch (_currentParameters.grip)
                {
                    case WeaponGrip.Minigun:
                        return 2.0f;

                    default:
                        return 0.2f;
                }

            }
        }

        

        #region IState interface implementation

        public String Tag { get { return "shooting"; } }

        /// <summary>
        /// Called on entering shooting mode; parameters must be a Parameters value.
        /// _transitionPhaseEnded is reset so that Tick waits for the new state, and the root
        /// follows animation on XZ and Y until then.
        /// </summary>
        public void Activate(object parameters)
        {
            Assertion.Check(parameters is Parameters);
            _currentParameters = (Parameters)parameters;

            var pose = _currentParameters.pose;
            _animatorTools.animator.SetInteger(SHOOTING_POSE_PARAM_ID, (int)pose);
            
            _animatorTools.animator.SetInteger("RequestedMode", SHOOTING_MODE);

            
            _animatorTools.EnableLookAt(
                _currentParameters.targeter,
                LOOK_AT_TWEEN_DURATION,
                true);

            // Any leftover root-rotation targeter is cleared; it has to be set again through
            // rootRotationTargeter.
            _rootRotationTargeter = null;
            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
            _transitionPhaseEnded = false;
        }

        /// <summary>
        /// _onShot is cleared first so that Tick cannot fire during teardown. The speed is reset
        /// because StartFiring changes the speed of the whole animator.
        /// </summary>
        public void Deactivate()
        {
            _onShot = null;
            _animatorTools.animator.SetBool(FIRING_FLAG, false);

            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);
            _animatorTools.animator.speed = 1.0f;

            _animatorTools.DisableLookAt(LOOK_AT_TWEEN_DURATION);
            _currentParameters = default(Parameters);
            _rootRotationTargeter = null;
        }

        public void Tick()
        {
            if (_currentAction != null)
            {
                _currentAction.Tick();
            }

            // This runs once per activation. When layer 0 is not blending and its state carries
            // the "shooting" tag, the root is pinned where the animation left it.
            if (!_transitionPhaseEnded)
            {
                if (!_animatorTools.animator.IsInTransition(0))
                {
                    if (_animatorTools.animator.GetCurrentAnimatorStateInfo(0).IsTag(Tag))
                    {
                        _transitionPhaseEnded = true;
                        _rootMotion.SetXZModeFixedPoint(_rootMotion.position);
                    }
                }
            }

            if (_rootRotationTargeter != null)
            {
                // Only open-space poses turn the root. y is zeroed so the turn is yaw only.
                if (_currentParameters.pose == ShootingPoses.OpenSpaceCrouch ||
                    _currentParameters.pose == ShootingPoses.OpenSpaceStandup)
                {
                    Vector3 direction = _rootRotationTargeter() - _rootMotion.position;
                    direction.y = 0;
                    _rootMotion.SetXZModeFixedPoint(_rootMotion.position, Quaternion.LookRotation(direction));
                }
            }

            // HACK Tested each Tick
            if (_onShot != null)
            {
                int layerIndex = FIRING_LAYER_INDEX;
                // While the firing layer is blending, the next state is checked, so shots can
                // start before the blend finishes.
                AnimatorStateInfo stateInfo = _animatorTools.animator.IsInTransition(layerIndex) ?
                    _animatorTools.animator.GetNextAnimatorStateInfo(layerIndex) :
                    _animatorTools.animator.GetCurrentAnimatorStateInfo(layerIndex);

                // Worked example: the threshold starts at 0.05, so the first shot fires once
                // normalizedTime passes 0.05. The threshold then becomes 1.05, then 2.05, giving
                // one shot per loop. At most one shot fires per Tick.
                if (stateInfo.IsTag(FIRING_STATE_TAG) && 
                    stateInfo.normalizedTime > _nextShotNormalizedTime)
                {
                    _onShot();
                    _nextShotNormalizedTime++;
                } 
            }
        }

        #endregion

        #region IIdleModel interface implementation

        /// <summary>
        /// Stops shots and clears the firing flag but keeps the firing layer at full weight.
        /// </summary>
        public void StartIdle()
        {
            _onShot = null;
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
            _animatorTools.animator.SetBool(FIRING_FLAG, false);

            // In case it was used for firign purposes
            _animatorTools.animator.speed = 1.0f;
        }

        #endregion
        
        #region IMotionModel interface implementation

        /// <summary>
        /// If the firing flag is already set, only the callback and speed change, and the shot
        /// threshold keeps counting. Otherwise firing starts and the threshold goes back to 0.05.
        /// </summary>
        public void StartFiring(float shotInterval, Action onShot)
        {
            _onShot = onShot;
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);

            // HACK If not animation flag is set then animation was not started
            // and _nextShotNormalizedTime must be reset as well
            if (!_animatorTools.animator.GetBool(FIRING_FLAG))
            {
                _nextShotNormalizedTime = ACTUAL_SHOT_NORMALIZED_TIME_OFFSET;
                _animatorTools.animator.SetBool(FIRING_FLAG, true);
            }

            // HACK All alone :( 
            // - it's better not to affect the rest of state machine
            float tweenedSpeed = ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP * shotInterval;
            // For example, a Minigun with a 0.5 interval gives 2.0 / 0.5 = speed 4, so a 2-second
            // loop plays in 0.5 s. shotInterval must be positive; the GUI's slider keeps it
            // between 0.1 and 1.0.
            _animatorTools.animator.speed = FIRING_LOOP_ANIMATION_STATE_LENGTH / tweenedSpeed;
        }

        private Func<Vector3> _rootRotationTargeter;

        /// <summary>
        /// A non-null value is applied by Tick. Null hands the root back: it follows animation if
        /// the transition is still running, or is pinned at its current position otherwise.
        /// </summary>
        public Func<Vector3> rootRotationTargeter
        {
            set
            {
                if (value == null)
                {
                    if (!_transitionPhaseEnded)
                    {
                        _rootMotion.SetXZModeAnimation();
                    }
                    else
                    {
                        _rootMotion.SetXZModeFixedPoint(_rootMotion.position);
                    }
                }

                _rootRotationTargeter = value;
            }
        }
        #endregion
        
        private GenericIdleAction _currentAction;

        #region IShootingModel interface implementation

        public void DoReload(float duration, Action onComplete)
        {
            // The firing layer is faded out during the reload and faded back in when the action
            // completes, before onComplete runs.
            _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);
            DoAction(RELOAD_ACTION_ID, () =>
            {
                _animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
                if (onComplete != null) onComplete();
            });
        }

        #endregion

        /// <summary>
        /// Only one action runs at a time, and a new request aborts the current one. On completion
        /// the action clears _currentAction before calling onComplete, so onComplete may start
        /// another action.
        /// </summary>
        private void DoAction(int id, Action onComplete)
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
            }

            _currentAction = new GenericIdleAction(_animatorTools, id,
                () =>
                {
                    _currentAction = null;
                    if (onComplete != null) { onComplete(); }
                });
        }

        private void UnitPlacedCallback(bool completed)
        {
            if (completed)
            {
                _rootMotion.SetXZModeFixedPoint(Vector3.zero);
                _rootMotion.SetYModeAnimation();
            }
        }
    }
}
