/*
 * Runs the player's knife and sticky-grenade throws as animator base-layer actions. Prepare, Hide,
 * Switch and Throw all go through SetAnimationState, which stores one completion callback, writes
 * the action ID, hooks the transition-tag event and registers parameter watches. OnComplete runs
 * the callback when the matching transition tag starts and resets the action to 0. PreThrow
 * attaches a ThrowableObject to a hand dummy, and the "throw" parameter watch set by Throw
 * releases it toward the target. Only one operation is tracked at a time, because each new call
 * overwrites the stored callback.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    [System.Serializable]
    public class PlayerThrowingBehaviour : Actor.Actor.UpdatableBehaviour {
        /// <summary>
        /// IDs written to BaseLayerAction. ProcessSwitch compares the current action against them.
        /// </summary>
        private const int ACTION_ID_PREPARE_KNIFE = 34;
        private const int ACTION_ID_PREPARE_STICKY_GRENADE = 35;
        private const int ACTION_ID_HIDE = 31;
        private const int ACTION_ID_THROW = 32;
        private const int ACTION_ID_SWITCH_GRENADE_AND_KNIFE = 33;

        private static readonly int MOUNT_THROWING_PARAMETER = Animator.StringToHash("mountThrowing");
        private static readonly int THROW_PARAMETER = Animator.StringToHash("throw");
        private static readonly int SWITCH_PARAMETER = Animator.StringToHash("weaponChanged");
        private static readonly int THROWING_ANGLE_PARAMETER = Animator.StringToHash("throwingAngle");

        /// <summary>
        /// Transition-tag hashes that OnComplete compares against the tag ID it receives.
        /// </summary>
        private static readonly int END_PREPARE_TO_THROW_TRANSITION_ID = Animator.StringToHash("end_prepare_to_throw");
        private static readonly int START_PREPARE_THROWABLE_TRANSITION_ID = Animator.StringToHash("start_prepare_to_throw");
        private static readonly int END_THROW_TAG = Animator.StringToHash("crouch_idle");
        
        private const float THROW_STRENGTH = 15f;
        private const float THROWING_OBJECT_LIFETIME = 3f;

        private AnimationBehaviour _animationBehaviour;
        private Transform _rightHandThrowableKnifeDummy;
        private Transform _rightHandThrowableGrenadeDummy;
        private IRootMotion _rootMotion;
        private ITravelingBehaviour _travelingBehaviour;

        /// <summary>
        /// Set when a prepare transition starts. The crouch_idle tag can complete an operation only
        /// after this is set, and completing on that tag clears it.
        /// </summary>
        private bool _prepareStateEnded;

        private ThrowableObject _throwable;
        private ThrowableWeapon _currentThrowableWeapon;
        private Vector3 _direction;
        private DestructibleActor _target;

        private System.Action _onComplete;

        public void Prepare(System.Action onPrepareComplete, System.Action onMountMoment, ThrowableWeapon throwable) {
            _currentThrowableWeapon = throwable;
            // The knife action is the default, so any throwable that is not a StickyGrenadeWeapon,
            // including null, uses it.
            int action = ACTION_ID_PREPARE_KNIFE;
            if (_currentThrowableWeapon is StickyGrenadeWeapon) {
                action = ACTION_ID_PREPARE_STICKY_GRENADE;
            } else if (_currentThrowableWeapon is KnifeWeapon) {
                action = ACTION_ID_PREPARE_KNIFE;
            }
            SetAnimationState(action, onPrepareComplete, onMountMoment);
        }

        public void Hide(System.Action onHideComplete) {
            System.Action onMountMoment = () => {
                DestroyThrowableObject();
            };
            SetAnimationState(ACTION_ID_HIDE, onHideComplete, onMountMoment);
        }

        public void Switch(System.Action onSwitchComplete, System.Action onMountMoment, ThrowableWeapon throwable) {
            int action = ACTION_ID_SWITCH_GRENADE_AND_KNIFE;
            // The reset of BaseLayerAction is added to the caller's delegate. Combining with a
            // null delegate gives just the reset, so a mount watch is always registered for a
            // switch.
            onMountMoment += () => {
                _animationBehaviour.BaseLayerAction = 0;
            };
            SetAnimationState(action, onSwitchComplete, onMountMoment);
        }

        public void PreThrow(ThrowableObject throwable) {
            // Any object still held is destroyed first, so only one throwable sits in the hand.
            DestroyThrowableObject();
            _throwable = throwable;
            // Knife objects go on the knife dummy, and every other throwable goes on the grenade
            // dummy.
            if (_throwable is KnifeThrowableObject) {
                _throwable.AttachTo(_rightHandThrowableKnifeDummy, Vector3.zero, Quaternion.identity);
            } else {
                _throwable.AttachTo(_rightHandThrowableGrenadeDummy, Vector3.zero, Quaternion.identity);
            }
        }

        public void DestroyThrowableObject() {
            if (_throwable != null) {
                Object.Destroy(_throwable.gameObject);
            }
        }

        public Vector3 Throw(Vector3 lookDirection, DestructibleActor target, System.Action onThrowComplete) {
            var travelingBehaviour = (_travelingBehaviour.CurrentNode as PlayerNode);
            // The throw origin is the node position moved along the node's right axis by
            // CameraHorizontalShift. The aim direction runs from there to the target.
            var position = travelingBehaviour.transform.position + travelingBehaviour.transform.right * travelingBehaviour.CameraHorizontalShift;
            _direction = (target.transform.position - position).normalized;
            _target = target;

            // Both angles are yaw in degrees, measured from +Z toward +X. DeltaAngle gives the
            // signed shortest difference in [-180, 180]. For example, look (0,0,1) gives 0 and
            // direction (1,0,0) gives 90, so throwingAngle is 90.
            float lookAngle = Mathf.Atan2(lookDirection.x, lookDirection.z) * Mathf.Rad2Deg;
            float dirAngle = Mathf.Atan2(_direction.x, _direction.z) * Mathf.Rad2Deg;
            _animationBehaviour.animator.SetFloat(THROWING_ANGLE_PARAMETER, Mathf.DeltaAngle(lookAngle, dirAngle));

            // The release is tied to the animation's "throw" parameter, so the object leaves the
            // hand at that moment and not when this method is called.
            _animationBehaviour.AddParameterWatch(THROW_PARAMETER, OnThrowMoment);
            SetAnimationState(ACTION_ID_THROW, onThrowComplete, null);
            return _direction;
        }

        public override void Init(Actor.Actor actor) {
            base.Init(actor);
            Assertion.Check(actor is ICharacterAnimation);
            _animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
            Assertion.Check(_animationBehaviour != null);
            Assertion.Check(actor is ICharacterWeapon);
            // Both dummies are found by name under the right-hand bone.
            _rightHandThrowableKnifeDummy = Utils.FindChildTransform(_animationBehaviour.rightHandTransform, "knifeDummy");
            _rightHandThrowableGrenadeDummy = Utils.FindChildTransform(_animationBehaviour.rightHandTransform, "grenadeDummy");
            Assertion.Check(actor is ICharacterMotion);
            _rootMotion = (actor as ICharacterMotion).rootMotion;
            Assertion.Check(actor is IActorTraveler);
            _travelingBehaviour = (actor as IActorTraveler).travelingBehaviour;
        }

        public override void Cleanup() {
            // Unhooks OnComplete in case an operation is still pending at cleanup.
            _animationBehaviour.baseLayerTransitionTagEventStart -= OnComplete;
            _animationBehaviour = null;
            _rightHandThrowableKnifeDummy = null;
            _rightHandThrowableGrenadeDummy = null;
            _throwable = null;
            _target = null;
            _onComplete = null;
        }

        private void OnComplete(int tagID) {
            // The end_prepare tag always completes an operation, while crouch_idle completes one
            // only after a prepare has started. The update queue, event hook and action are reset,
            // and the callback is copied and cleared before it runs, so it can start a new
            // operation safely.
            if (tagID == END_PREPARE_TO_THROW_TRANSITION_ID || (tagID == END_THROW_TAG && _prepareStateEnded)) {
                RemoveFromUpdateQue();
                _animationBehaviour.baseLayerTransitionTagEventStart -= OnComplete;
                _animationBehaviour.BaseLayerAction = 0;
                var onComplete = _onComplete;
                _onComplete = null;
                onComplete();
                if (tagID == END_THROW_TAG) {
                    _prepareStateEnded = false;
                }
            } else if (tagID == START_PREPARE_THROWABLE_TRANSITION_ID) {
                // From the start of the prepare transition, XZ motion comes from the animation and
                // Y from physics.
                _prepareStateEnded = true;
                _rootMotion.SetXZModeAnimation();
                _rootMotion.SetYModePhysics();
            }
        }

        private void OnThrowMoment() {
            ProcessThrow();
        }

        private void OnSwitchWeaponMoment() {
            ProcessSwitch();
        }

        /// <summary>
        /// Keeps the behaviour in the update queue until OnComplete removes it. Each call replaces
        /// _onComplete and hooks OnComplete again.
        /// </summary>
        private void SetAnimationState(int animationID, System.Action onComplete, System.Action onMountMoment) {
            AddToUpdateQue();
            _onComplete = onComplete;
            _animationBehaviour.BaseLayerAction = animationID;
            _animationBehaviour.baseLayerTransitionTagEventStart += OnComplete;
            if (onMountMoment != null) {
                _animationBehaviour.AddParameterWatch(MOUNT_THROWING_PARAMETER, onMountMoment);
            }
            // The switch watch is registered for every action, and ProcessSwitch decides from the
            // current action what it does.
            _animationBehaviour.AddParameterWatch(SWITCH_PARAMETER, OnSwitchWeaponMoment);
        }

        private void ProcessThrow() {
            // Unity's bool conversion is false for both null and destroyed objects.
            if (_throwable) {
                _throwable.Detach();
                _throwable.Throw(_direction, _target, THROW_STRENGTH, THROWING_OBJECT_LIFETIME);
                // Clearing the field stops a later DestroyThrowableObject or PreThrow from
                // destroying the object in flight.
                _throwable = null;
            }
        }

        private void ProcessSwitch() {
            // During a prepare the held PlayerWeapon is hidden. During hide or throw it is shown
            // again. Any other action does nothing.
            if (_animationBehaviour.BaseLayerAction == ACTION_ID_PREPARE_KNIFE || _animationBehaviour.BaseLayerAction == ACTION_ID_PREPARE_STICKY_GRENADE) {
                ((actor as PlayerUnit).weaponBehaviour.weapon as PlayerWeapon).Hide();
            } else if (_animationBehaviour.BaseLayerAction == ACTION_ID_HIDE || _animationBehaviour.BaseLayerAction == ACTION_ID_THROW) {
                ((actor as PlayerUnit).weaponBehaviour.weapon as PlayerWeapon).Show();
            }
        }
    }
}
