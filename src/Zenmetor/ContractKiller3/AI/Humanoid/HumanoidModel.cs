/*
 * Drives a humanoid character's animator and root motion through five exclusive modes: idle,
 * covered, shooting, motion and motion-shooting. Each mode is created once in the constructor, and
 * SetMode switches between them by deactivating the old one before activating the new one. The
 * public To* and Relocate* calls build a mode's parameter struct, store a pending ready callback
 * and switch; the relocations chain into their final mode from an arrival callback. Update must
 * run every frame. It ticks the active mode, runs the hit-reaction and hit-cooldown timers, fires
 * the ready callback once the animator settles in a state tagged like the active mode, and keeps
 * the alt-animation layers in step. Until some mode is set (Init does this through ToIdle), Update
 * does nothing.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel : IHumanoidModel
    {
        /// <summary>
        /// Contract for every mode. Tag must match the layer-0 animator state tag of the mode's
        /// animation, because Update compares the two to decide when the mode is ready. Activate
        /// receives the mode's own Parameters struct boxed as object.
        /// </summary>
        public interface IMode
        {
            string Tag { get; }

            void Activate(object parameters);
            void Deactivate();
            void Tick();
        }

        /// <summary>
        /// Null until the first mode switch; Update skips all work while it is null.
        /// </summary>
        private IMode _activeMode;

        /// <summary>
        /// Pending one-shot callback set by PrepareOnReadyDelegate and consumed in Update; each new
        /// mode request replaces it.
        /// </summary>
        private Action<object> _onReady;

        private HumanoidModel_Idle _idleMode;
        private HumanoidModel_Covered _coveredMode;
        private HumanoidModel_Shooting _shootingMode;
        private HumanoidModel_Motion _motionMode;
        private HumanoidModel_MotionShooting _motionShootingMode;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        /// <summary>
        /// Height above the root position that CalibratedTargeter uses as the aiming origin. The
        /// correction properties are angles in degrees, and the Crouch pair is used while
        /// crouch-aiming.
        /// </summary>
        public float HandsLevel { get; set; }
        public float StandingYawAimingCorrection { get; set; }
        public float StandingPitchAimingCorrection { get; set; }
        public float CrouchYawAimingCorrection { get; set; }
        public float CrouchPitchAimingCorrection { get; set; }

        /// <summary>
        /// All five modes share the same animator tools and root motion, so only the mode made
        /// active through SetMode drives them.
        /// </summary>
        public HumanoidModel(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;

            _idleMode = new HumanoidModel_Idle(_animatorTools, _rootMotion);
            _coveredMode = new HumanoidModel_Covered(_animatorTools, _rootMotion);
            _shootingMode = new HumanoidModel_Shooting(_animatorTools, _rootMotion);
            _motionMode = new HumanoidModel_Motion(_animatorTools, _rootMotion);
            _motionShootingMode = new HumanoidModel_MotionShooting(_animatorTools, _rootMotion);
        }

        /// <summary>
        /// Deactivate runs before the new mode's Activate so the old mode can restore root-motion
        /// modes and layers first. Clearing usingAltAnimation turns layer 6 off on every switch,
        /// which is why ToShooting makes its random pick only after SetMode.
        /// </summary>
        private void SetMode(IMode newMode, object parameters)
        {
            if (_activeMode != null)
            {
                _activeMode.Deactivate();
            }

            usingAltAnimation = false;

            _activeMode = newMode;
            _activeMode.Activate(parameters);
        }

        public Vector3 position
        {
            get { return _rootMotion.position; }
        }

        public Vector3 direction
        {
            get { return _rootMotion.direction; }
        }

        /// <summary>
        /// Cover spot and facing remembered for ToCovered; set by Init and by the arrival callbacks
        /// of ToMotionShooting and the Relocate methods.
        /// </summary>
        private Vector3 _basePosition;
        private Vector3 _baseDirection;

        /// <summary>
        /// Places the transform directly, so the root motion object must be a MonoBehaviour. The
        /// facing is flattened to the horizontal plane before it is assigned. Ends in standing idle
        /// with no ready callback.
        /// </summary>
        public void Init(Vector3 position, Vector3 direction, WeaponGrip grip, bool hipShooting)
        {
            _basePosition = position;
            _baseDirection = direction;

            (_rootMotion as MonoBehaviour).transform.position = position;
            direction.y = 0.0f;
            (_rootMotion as MonoBehaviour).transform.forward = direction;

            SetupGrip(grip, hipShooting);

            ToIdle(IdlePoses.Standing, null);
        }

        /// <summary>
        /// Cuts both hit layers to zero weight instantly (zero tween time) and reapplies the grip,
        /// leaving the current mode running.
        /// </summary>
        public void ReInit(WeaponGrip grip, bool hipShooting)
        {
            _animatorTools.TweenLayerWeight(HIT_FULL_LAYER, 0.0f, 0.0f);
            _animatorTools.TweenLayerWeight(HIT_LIMITED_LAYER, 0.0f, 0.0f);
            SetupGrip(grip, hipShooting);
        }

        /// <summary>
        /// Layer indices and weights for hit reactions. Hit chooses the layer and the weight
        /// independently, so either layer can be raised to either weight.
        /// </summary>
        private const int HIT_FULL_LAYER = 8;
        private const float HIT_FULL_WEIGHT = 0.8f;

        private const int HIT_LIMITED_LAYER = 9;
        private const float HIT_LIMITED_WEIGHT = 0.5f;

        /// <summary>
        /// Times in seconds. The hit layer fades in over 0.25 s and is held for the same 0.25 s,
        /// counted in Update, then fades out over 0.45 s. A new hit is refused for a random 0.3 to
        /// 0.45 s.
        /// </summary>
        private const float HIT_ENTER_TIME = 0.25f;
        private const float HIT_EXIT_TIME = 0.45f;
        private const float HIT_MIN_INTERVAL_TIME = 0.3f;
        private const float HIT_MAX_INTERVAL_TIME = 0.45f;

        private float _hitFullTimer;
        private float _hitLimitedTimer;
        private float _hitDelay;

        /// <summary>
        /// Minigun grip ignores hits entirely, and hits during the cooldown are dropped rather than
        /// queued.
        /// </summary>
        public void Hit()
        {
            if (_weaponGrip == WeaponGrip.Minigun)
            {
                return;
            }

            if (_hitDelay > float.Epsilon)
            {
                return;
            }

            int layer;
            
            // The full layer is used only when the root is pinned to a fixed point and the
            // character is not covered in a non-default cover pose; every other case gets the
            // limited layer.
            if ((_rootMotion.ModeXZ == RootMotionModeXZ.ByFixedPoint) && !((_activeMode is HumanoidModel_Covered) && (_lastCoverPose != CoveredPoses.Default)))
            {
                layer = HIT_FULL_LAYER;
                _hitFullTimer = HIT_ENTER_TIME;
            }
            else
            {
                layer = HIT_LIMITED_LAYER;
                _hitLimitedTimer = HIT_ENTER_TIME;
            }

            // Weight drops to 0.5 in covered mode and when crouch-aiming in shooting mode, and is
            // 0.8 otherwise. Example: a hit while crouch-shooting in open space raises the chosen
            // layer to 0.5 over 0.25 s.
            float weight = HIT_FULL_WEIGHT;

            if (_activeMode is HumanoidModel_Covered)
            {
                weight = HIT_LIMITED_WEIGHT;
            }

            if ((_activeMode is HumanoidModel_Shooting) && _isCrouchAiming)
            {
                weight = HIT_LIMITED_WEIGHT;
            }

            // Randomized per hit. Update counts it down, and until it falls to float.Epsilon
            // further hits are ignored.
            _hitDelay = UnityEngine.Random.Range(HIT_MIN_INTERVAL_TIME, HIT_MAX_INTERVAL_TIME);
            _animatorTools.TweenLayerWeight(layer, weight, HIT_ENTER_TIME);
        }

        /// <summary>
        /// Layer 2 is fully weighted only for the pistol grip and layer 4 only for the minigun.
        /// FlagPistol is true for both of those and false for every other grip. hipShooting decides
        /// whether ToShooting may pick the alt animation.
        /// </summary>
        private void SetupGrip(WeaponGrip grip, bool hipShooting)
        {
            switch (grip)
            {
                case WeaponGrip.Pistol:
                    _animatorTools.animator.SetLayerWeight(2, 1.0f);
                    _animatorTools.animator.SetLayerWeight(4, 0.0f);
                    _animatorTools.animator.SetBool("FlagPistol", true);
                    break;

                case WeaponGrip.Minigun:
                    _animatorTools.animator.SetLayerWeight(4, 1.0f);
                    _animatorTools.animator.SetLayerWeight(2, 0.0f);
                    _animatorTools.animator.SetBool("FlagPistol", true);
                    break;

                default:
                    _animatorTools.animator.SetLayerWeight(2, 0.0f);
                    _animatorTools.animator.SetLayerWeight(4, 0.0f);

                    _animatorTools.animator.SetBool("FlagPistol", false);
                    break;
            }

            _allowedAltAnimations = hipShooting;
            _weaponGrip = grip;
        }

        /// <summary>
        /// _isCrouchAiming is set only by ToShooting and keeps its last value after shooting ends,
        /// so a motion-shooting targeter uses whatever the previous ToShooting left. _lastCoverPose
        /// holds the pose from the latest ToCovered.
        /// </summary>
        private WeaponGrip _weaponGrip;
        private bool _isCrouchAiming;
        private CoveredPoses _lastCoverPose;
        
        /// <summary>
        /// Anchors idle at wherever the root is now, unlike ToCovered, which uses the stored base
        /// position.
        /// </summary>
        public void ToIdle(IdlePoses pose, Action<IHumanoidIdleModel> onReady)
        {
            Log("ToIdle " + pose);
            
            PrepareOnReadyDelegate(onReady);

            var parameters = new HumanoidModel_Idle.Parameters();
            parameters.pose = pose;
            parameters.basePosition = position;
            parameters.baseDirection = direction;

            SetMode(_idleMode, parameters);
        }

        /// <summary>
        /// Covered mode slides the root toward the stored base position during its entry
        /// transition, so that base must already be set by Init or a relocation.
        /// </summary>
        public void ToCovered(CoveredPoses pose, Action<IHumanoidCoveredModel> onReady)
        {
            Log("ToCovered " + pose);
            
            _lastCoverPose = pose;
            
            PrepareOnReadyDelegate(onReady);

            var parameters = new HumanoidModel_Covered.Parameters();
            parameters.pose = pose;
            parameters.basePosition = _basePosition;
            parameters.baseDirection = _baseDirection;

            SetMode(_coveredMode, parameters);
        }

        /// <summary>
        /// Only the four crouch poses count as crouch aiming. This choice selects the crouch aim
        /// corrections and the lighter hit weight.
        /// </summary>
        public void ToShooting(ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady)
        {
            Log("ToShooting " + pose);

            switch (pose)
            {
                case ShootingPoses.OpenSpaceCrouch:
                case ShootingPoses.CoverCrouchInPlace:
                case ShootingPoses.CoverCrouchStepOutLeft:
                case ShootingPoses.CoverCrouchStepOutRight:
                    _isCrouchAiming = true;
                    break;

                default:
                    _isCrouchAiming = false;
                    break;
            }
            
            PrepareOnReadyDelegate(onReady);

            var parameters = new HumanoidModel_Shooting.Parameters();
            parameters.pose = pose;
            parameters.targeter = CalibratedTargeter(targeter);
            parameters.grip = _weaponGrip;

            SetMode(_shootingMode, parameters);

            // Alt animation is a 50% coin flip, made only for non-crouch poses when hip shooting
            // was allowed at grip setup. It must follow SetMode, which resets it.
            if (!_isCrouchAiming && _allowedAltAnimations)
            {
                usingAltAnimation = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f;
            }
        }

        /// <summary>
        /// On arrival the current root pose becomes the new base and the character switches to
        /// standing open-space shooting. The raw targeter is passed on, so ToShooting calibrates it
        /// once, not twice.
        /// </summary>
        public void ToMotionShooting(Vector3[] trajectory, Func<Vector3> targeter, Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival)
        {
            Log("ToMotionShooting ");
            
            PrepareOnReadyDelegate(onMotionStarted);

            var parameters = new HumanoidModel_MotionShooting.Parameters();
            parameters.trajectory = trajectory;
            parameters.targeter = CalibratedTargeter(targeter);
            parameters.onArrival = () =>
            {
                _basePosition = _rootMotion.position;
                _baseDirection = _rootMotion.direction;
                ToShooting(ShootingPoses.OpenSpaceStanding, targeter, onArrival);
            };
            parameters.grip = _weaponGrip;

            SetMode(_motionShootingMode, parameters);
        }

        /// <summary>
        /// Returns a closure that reads grip, crouch state and correction angles at each call, so
        /// later changes apply to an existing wrapper. The aim vector from hands to target is
        /// turned by the yaw correction around world up, then by the pitch correction around a
        /// horizontal axis. Rotation keeps its length, so the returned point is as far from the
        /// hands as the real target.
        /// </summary>
        public Func<Vector3> CalibratedTargeter(Func<Vector3> targeter)
        {
            return () =>
            {
                // Minigun aiming skips all correction and returns the raw target.
                if (_weaponGrip == WeaponGrip.Minigun)
                {
                    return targeter();
                }

                Vector3 sourcePoint = _rootMotion.position + HandsLevel * Vector3.up;
                
                var targetDirection = (targeter() - sourcePoint);

                float correctYawAngle = 
                    _isCrouchAiming ? CrouchYawAimingCorrection : StandingYawAimingCorrection;

                // Example: with a yaw correction of 8.4 and a target 10 m ahead at hand height,
                // the aim point moves about 1.46 m sideways (10 × sin 8.4°) and stays 10 m from
                // the hands.
                var q = Quaternion.AngleAxis(correctYawAngle, Vector3.up);
                targetDirection = q * targetDirection;

                // The pitch axis is horizontal and perpendicular to the already yawed aim, so the
                // pitch step tilts the aim within its own vertical plane.
                Vector3 pitchAxis = Vector3.Cross(targetDirection, Vector3.up).normalized;
                
                float correctPitchAngle =
                    _isCrouchAiming ? CrouchPitchAimingCorrection : StandingPitchAimingCorrection;
                
                q = Quaternion.AngleAxis(correctPitchAngle, pitchAxis);
                targetDirection = q * targetDirection;

                return sourcePoint + targetDirection;
            };
        }

        /// <summary>
        /// onMotionStarted becomes the pending ready callback for motion mode. onReady is held in
        /// the arrival closure and installed only when ToIdle runs on arrival. The trajectory must
        /// be non-empty because its last point becomes the base position.
        /// </summary>
        public void RelocateToIdle(MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, IdlePoses idlePose,
            Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady)
        {
            Log("RelocateToIdle " + motionPose + "->" + idlePose);
            
            PrepareOnReadyDelegate(onMotionStarted);

            var parameters = new HumanoidModel_Motion.Parameters();
            parameters.pose = motionPose;
            parameters.finalDirection = newDirection;
            parameters.trajectory = trajectory;
            parameters.onArrival = () =>
            {
                _basePosition = trajectory[trajectory.Length - 1];
                _baseDirection = newDirection;
                ToIdle(idlePose, onReady);
            };

            SetMode(_motionMode, parameters);
        }

        /// <summary>
        /// Same chaining as RelocateToIdle but ending in ToCovered, whose entry transition then
        /// slides the root onto the trajectory's last point.
        /// </summary>
        public void RelocateToCovered(MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, CoveredPoses coveredPose,
            Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady)
        {
            Log("RelocateToCovered " + motionPose + "->" + coveredPose);
            
            PrepareOnReadyDelegate(onMotionStarted);

            var parameters = new HumanoidModel_Motion.Parameters();
            parameters.pose = motionPose;
            parameters.finalDirection = newDirection;
            parameters.trajectory = trajectory;
            parameters.onArrival = () =>
            {
                _basePosition = trajectory[trajectory.Length - 1];
                _baseDirection = newDirection;
                ToCovered(coveredPose, onReady);
            };

            SetMode(_motionMode, parameters);
        }

        private void Log(string logStr)
        {
            LoggerSingleton<Logger>.Info(logStr);
        }

        /// <summary>
        /// Boxes a typed callback into Action&lt;object&gt; that casts the active mode to T when
        /// invoked. A null callback clears any pending one, so an earlier request's callback cannot
        /// fire for the new mode.
        /// </summary>
        private void PrepareOnReadyDelegate<T>(Action<T> onReady) where T : class
        {
            _onReady = null;

            if (onReady != null)
            {
                _onReady = (obj) => { onReady(obj as T); };
            }
        }

        public void Update()
        {
            if (_activeMode == null)
            {
                return;
            }

            _activeMode.Tick();

            // Hit layers fade out only after their hold time elapses. Timers are clamped to zero
            // so each fade-out is requested once.
            if (_hitFullTimer > float.Epsilon)
            {
                _hitFullTimer -= Time.deltaTime;
                if (_hitFullTimer < float.Epsilon)
                {
                    _hitFullTimer = 0.0f;
                    _animatorTools.TweenLayerWeight(HIT_FULL_LAYER, 0.0f, HIT_EXIT_TIME);
                }
            }

            if (_hitLimitedTimer > float.Epsilon)
            {
                _hitLimitedTimer -= Time.deltaTime;
                if (_hitLimitedTimer < float.Epsilon)
                {
                    _hitLimitedTimer = 0.0f;
                    _animatorTools.TweenLayerWeight(HIT_LIMITED_LAYER, 0.0f, HIT_EXIT_TIME);
                }
            }

            if (_hitDelay > float.Epsilon)
            {
                _hitDelay -= Time.deltaTime;
            }

            // Ready means layer 0 is not mid-transition and its current state carries the active
            // mode's tag. The callback is cleared before it runs, so a callback that requests
            // another mode keeps the new pending callback it installs.
            if (_onReady != null && !_animatorTools.animator.IsInTransition(0))
            {
                if (_animatorTools.animator.GetCurrentAnimatorStateInfo(0).IsTag(_activeMode.Tag))
                {
                    var t = _onReady;
                    _onReady = null;

                    t(_activeMode);
                }
            }

            SyncAltAnimations();
        }

        /// <summary>
        /// _allowedAltAnimations mirrors the hipShooting flag from the last grip setup.
        /// </summary>
        private bool _usingAltAnimation;
        private bool _allowedAltAnimations;

        /// <summary>
        /// Write-only: sets layer 6 to full or zero weight immediately and records the flag for
        /// SyncAltAnimations.
        /// </summary>
        private bool usingAltAnimation
        {
            set
            {
                _animatorTools.animator.SetLayerWeight(6, value ? 1 : 0);
                _usingAltAnimation = value;
            }
        }

        /// <summary>
        /// While alt animation is on, layer 7 tracks layer 1's weight; layer 1 is the firing layer
        /// MotionShooting tweens for grips other than pistol and minigun. After alt is switched
        /// off, layer 7 keeps tracking until it reaches zero, so it fades out along with layer 1.
        /// </summary>
        private void SyncAltAnimations()
        {
            if (_usingAltAnimation || (_animatorTools.animator.GetLayerWeight(7) > float.Epsilon))
            {
                _animatorTools.animator.SetLayerWeight(7, _animatorTools.animator.GetLayerWeight(1));
            }
        }
    }
}
