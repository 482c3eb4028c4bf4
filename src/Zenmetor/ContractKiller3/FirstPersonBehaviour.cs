/*
 * Drives the first-person hands model. Init subscribes to final-sequence messages, loads the hands
 * hidden, parents them under the camera's hands root and moves the first-person camera onto the
 * hands' camera mount. Visibility is switched by changing layers, not by deactivating the object.
 * Show and hide calls store a single pending callback in _onAnimationEnded, and Update runs it
 * once the hands' Animation stops playing, so Update must be called every frame. A new show or
 * hide replaces a pending callback without running it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class FirstPersonBehaviour : Message.ISubscriber, MessageFinalSequence.ISubscriber {
        private const string ANIM_IDLE = "HandsIdle";
        private const string ANIM_APPEAR = "HandsAppearance";
        private const string ANIM_DISAPPEAR = "HandsDisappearance";
        private const string ANIM_ZOOM_IN = "HandsZoomIn";
        private const string ANIM_ZOOM_OUT = "HandsZoomOut";
        private const string ANIM_SHOOT = "HandsShot";

        private PlayerHands _hands;
        /// <summary>
        /// Pending completion action. Update runs it once and clears it. Null means nothing is
        /// waiting.
        /// </summary>
        private System.Action _onAnimationEnded;

        public Transform WeaponAttachment { get { return _hands.WeaponMountTransform; } }
        private Animation CurrentWeaponAnimation { get { return _hands.Animation; } }

        public void Init() {
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            LoadHands();
            PrepareHands();
        }

        public void Cleanup() {
            _hands = null;
            _onAnimationEnded = null;
            GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
        }

        public void PlayShootAnim() {
            // Stopping first ends any idle, zoom or appear clip before the shot clip starts.
            CurrentWeaponAnimation.Stop();
            CurrentWeaponAnimation.Play(ANIM_SHOOT);
        }

        public void AppearWeapon(System.Action onComplete) {
            ShowWeaponWithAnimation(ANIM_APPEAR, onComplete);
        }

        public void DissapearWeapon(System.Action onComplete) {
            HideWeaponWithAnimation(ANIM_DISAPPEAR, onComplete);
        }

        public void ZoomInstant(bool stateInOut) {
            // True shows the hands and false hides them at once, with no clip, and any pending
            // callback is left alone.
            SetHandsActive(stateInOut);
        }

        public void ZoomIn(System.Action onComplete) {
            // Zoom-in hides the hands only after its clip ends, while zoom-out shows them as its
            // clip starts.
            HideWeaponWithAnimation(ANIM_ZOOM_IN, onComplete);
        }

        public void ZoomOut(System.Action onComplete) {
            ShowWeaponWithAnimation(ANIM_ZOOM_OUT, onComplete);
        }

        public void IdleWeapon() {
            CurrentWeaponAnimation.CrossFade(ANIM_IDLE);
        }

        public void Update() {
            if(_onAnimationEnded != null && !CurrentWeaponAnimation.isPlaying) {
                // Copy and clear before invoking, so the callback can start another animation and
                // set a new pending action without that action being wiped.
                var action = _onAnimationEnded;
                _onAnimationEnded = null;
                action();
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type type) {
            if(type == MessageFinalSequence.Type.Started) {
                // Only the Started phase hides the hands; a pending callback is kept and can still
                // fire later.
                SetHandsActive(false);
            }
        }

        private void LoadHands() {
            _hands = Utils.LoadAndInstantiate("Weapons/Prefabs/PlayerHands").GetComponent<PlayerHands>();
            SetHandsActive(false);
        }

        private void PrepareHands() {
            Utils.PlaceUnder(_hands.gameObject, GameplayController.PlayerController.PlayerCameraController.HandsRoot);
            var camera = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera;
            Utils.PlaceUnder(camera.gameObject, _hands.CameraMountTransform);
            // The camera is turned 180 degrees about the up axis relative to the mount.
            camera.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
        }

        private void HideWeaponWithAnimation(string animID, System.Action onComplete) {
            CurrentWeaponAnimation.Play(animID);
            // The hands stay visible while the clip plays. The wrapper hides them after it ends
            // and then calls onComplete if one was given.
            SetHandsActive(true);
            _onAnimationEnded = () => {
                SetHandsActive(false);
                if (onComplete != null) {
                    onComplete();
                }
            };
        }

        private void ShowWeaponWithAnimation(string animID, System.Action onComplete) {
            SetHandsActive(true);
            CurrentWeaponAnimation.Play(animID);
            // A null onComplete leaves nothing pending, because Update checks for null first.
            _onAnimationEnded = onComplete;
        }

        private void SetHandsActive(bool active) {
            if (active) {
                // Only the layer changes between "Ally" and "Invisible". The GameObject is never
                // deactivated here.
                Utils.SetObjectLayer(_hands.gameObject, LayerMask.NameToLayer("Ally"));
            } else {
                Utils.SetObjectLayer(_hands.gameObject, LayerMask.NameToLayer("Invisible"));
            }
        }
    }
}
