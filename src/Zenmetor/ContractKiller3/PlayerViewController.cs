/*
 * Drives changes between first-person, scoped and third-person views in response to messages. A
 * view-change-started message builds a ViewTransition, and Update advances it each frame; when it
 * finishes, the view switches and MessageViewChangeFinished is sent. An immediate change applies
 * the transition at once and sends no finished message. Starting any change first stops the
 * running transition. A request for the current view still produces a finished message on the next
 * Update.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerViewController : MonoBehaviour, Message.ISubscriber, MessageViewChangeStarted.ISubscriber, MessageViewChangeImmediately.ISubscriber
    {
        public float ScopeAppearanceTime = 0.1f;
        public float ScopeDisappearanceTime = 0.1f;
        public float WeaponAppearanceTime = 0.2f;
        public float WeaponDisappearanceTime = 0f;

        /// <summary>
        /// Starts in third person and changes only when a transition finishes or an immediate
        /// change is applied.
        /// </summary>
        private ViewType _view = ViewType.ThirdPerson;
        private ViewTransition _transition;
        /// <summary>
        /// Lets the finished message go out from Update rather than from inside
        /// OnViewChangeStarted.
        /// </summary>
        private bool _finishPending;

        public ViewType GetView()
        {
            return _view;
        }

        void Awake()
        {
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Unsubscribe(this);
            StopTransition();
        }

        void Update()
        {
            // Returns true once the transition reports that it is finished, and by then it has
            // already run OnDisable.
            if (_transition != null && _transition.Update(Time.deltaTime))
            {
                _view = _transition.GetTargetView();
                _transition = null;
                _finishPending = true;
            }
            // Fires in the same frame the transition finishes, or on the next Update after a
            // request for the same view.
            if (_finishPending)
            {
                _finishPending = false;
                GameMessenger.Get<MessageViewChangeFinished>().Send(_view);
            }
        }

        public void OnViewChangeStarted(ViewType viewType)
        {
            StopTransition();
            if (viewType == _view)
            {
                _finishPending = true;
                return;
            }
            TransitionDirection direction;
            _transition = CreateTransition(viewType, out direction);
            _transition.Start(direction, SetPlayerVisibility);
        }

        public void OnViewChangeImmediately(ViewType viewType)
        {
            StopTransition();
            // Cancels any finished message still pending from an earlier change.
            _finishPending = false;
            if (viewType != _view)
            {
                TransitionDirection direction;
                CreateTransition(viewType, out direction).SetImmediately(direction, SetPlayerVisibility);
                _view = viewType;
            }
        }

        /// <summary>
        /// Any move to third person, and third to first person, uses the cover transition; every
        /// other pair uses the scoped one. For example, ThirdPerson to FirstPerson gives a cover
        /// transition, Backward; ThirdPerson to FirstPersonZooming gives a scoped transition,
        /// Forward; FirstPersonZooming to FirstPerson gives a scoped transition, Backward. Neither
        /// caller passes the current view, because both return before reaching here.
        /// </summary>
        private ViewTransition CreateTransition(ViewType target, out TransitionDirection direction)
        {
            if (target == ViewType.ThirdPerson || _view == ViewType.ThirdPerson && target == ViewType.FirstPerson)
            {
                direction = target == ViewType.ThirdPerson ? TransitionDirection.Forward : TransitionDirection.Backward;
                return new CoverViewTransition();
            }
            direction = target == ViewType.FirstPersonZooming ? TransitionDirection.Forward : TransitionDirection.Backward;
            return new FirstToScopedViewTransition(ScopeAppearanceTime, ScopeDisappearanceTime, WeaponAppearanceTime, WeaponDisappearanceTime);
        }

        private void StopTransition()
        {
            if (_transition != null)
            {
                _transition.Stop();
                _transition = null;
            }
        }

        /// <summary>
        /// Does nothing when no player controller exists.
        /// </summary>
        private static void SetPlayerVisibility(bool visible)
        {
            if (GameplayController.PlayerController != null)
            {
                GameplayController.PlayerController.SetPlayerModelVisibility(visible);
            }
        }

        // Forward: first person -> third person (hide in cover); Backward: third person -> first person
        private class CoverViewTransition : ViewTransition, MessageStopWeaponAppearance.ISubscriber, MessageStopWeaponDisappearance.ISubscriber
        {
            /// <summary>
            /// Set by either weapon stop message or by an immediate set; it alone decides when the
            /// transition ends.
            /// </summary>
            private bool _weaponDone;

            public override ViewType GetTargetView()
            {
                return _direction == TransitionDirection.Forward ? ViewType.ThirdPerson : ViewType.FirstPerson;
            }

            /// <summary>
            /// Forward resets the HUD to normal and starts weapon disappearance, while Backward
            /// sends the unhide-in-cover event and starts weapon appearance. Either stop message
            /// then completes the transition.
            /// </summary>
            protected override void OnEnable()
            {
                _weaponDone = false;
                GameMessenger.Get<MessageStopWeaponAppearance>().Subscribe(this);
                GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
                if (_direction == TransitionDirection.Forward)
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
                    GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
                }
                else
                {
                    GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.ThirdToFirstPlayerUnhideInCover);
                    GameMessenger.Get<MessageStartWeaponAppearance>().Send();
                }
            }

            protected override void OnDisable()
            {
                GameMessenger.Get<MessageStopWeaponAppearance>().Unsubscribe(this);
                GameMessenger.Get<MessageStopWeaponDisappearance>().Unsubscribe(this);
            }

            protected override void OnSetImmediately()
            {
                _weaponDone = true;
                // The player model is shown for Forward, which is third person, and hidden for
                // Backward.
                _playerVisibilityCallback(_direction == TransitionDirection.Forward);
            }

            public void OnStopWeaponAppearance()
            {
                _weaponDone = true;
                // Hides the player model once the weapon has appeared for first person.
                _playerVisibilityCallback(false);
            }

            public void OnStopWeaponDisappearance()
            {
                _weaponDone = true;
                _playerVisibilityCallback(true);
                // Shows the model first, then sends the hide-in-cover event.
                GameMessenger.Get<MessageViewTransitionAnimationEvent>().Send(ViewTransitionEvents.FirstToThirdPlayerHideInCover);
            }

            protected override bool IsFinished()
            {
                return _weaponDone;
            }
        }
    }
}
