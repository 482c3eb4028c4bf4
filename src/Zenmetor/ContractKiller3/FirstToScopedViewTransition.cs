/*
 * Times the switch between first-person and scoped view. While the transition runs, OnUpdate
 * compares _timePassed with the configured thresholds for the current direction and sends the HUD
 * state change and the weapon appear or disappear start message, each only once. The weapon side
 * answers with stop messages through the subscriber methods. IsFinished becomes true only after
 * the HUD message has gone out and a stop message has arrived. OnSetImmediately skips the timing
 * and sends both messages at once.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class FirstToScopedViewTransition : ViewTransition,
        MessageStopWeaponAppearance.ISubscriber,
        MessageStopWeaponDisappearance.ISubscriber
    {
        /// <summary>
        /// Guards the HUD message so it goes out once per activation. The two scope times are
        /// thresholds in seconds, compared with _timePassed.
        /// </summary>
        private bool _scopeMessageSent;
        private float _scopeAppearanceTime;
        private float _scopeDisappearanceTime;
        
        private bool _weaponMessageSent;
        /// <summary>
        /// Set by either stop message, whatever the direction; without it IsFinished never returns
        /// true.
        /// </summary>
        private bool _weaponMessageReceived;
        private float _weaponAppearanceTime;
        private float _weaponDisappearanceTime;
        
        public FirstToScopedViewTransition(float scopeAppearanceTime, float scopeDisappearanceTime, float weaponAppearanceTime, float weaponDisappearanceTime)
        {
            _scopeAppearanceTime = scopeAppearanceTime;
            _scopeDisappearanceTime = scopeDisappearanceTime;
            _weaponAppearanceTime = weaponAppearanceTime;
            _weaponDisappearanceTime = weaponDisappearanceTime;
        }
        
        protected override void OnEnable()
        {
            // Cleared on every enable so that a reused transition sends its messages again and
            // waits for a fresh stop message.
            _scopeMessageSent = false; 
            _weaponMessageSent = false;
            _weaponMessageReceived = false;
            GameMessenger.Get<MessageStopWeaponAppearance>().Subscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
        }

        protected override void OnDisable()
        {
            GameMessenger.Get<MessageStopWeaponAppearance>().Unsubscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Unsubscribe(this);
            // The player visibility callback is called with false whenever the transition is
            // disabled, in either direction.
            _playerVisibilityCallback(false);
        }

        protected override void OnSetImmediately()
        {
            // Setting all three flags makes IsFinished true straight away, without waiting for the
            // weapon's stop message.
            _scopeMessageSent = true;
            _weaponMessageSent = true;
            _weaponMessageReceived = true;

            if(_direction == TransitionDirection.Forward)
            {
                GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
            }
            else
            {
                GameMessenger.Get<MessageStartWeaponAppearance>().Send();
            }

            // when direction is forward scope is shown on very beginning of sequence
            if(_direction == TransitionDirection.Forward)
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
            } // when direction is backward scope is disappeared immediately
            else if(_direction == TransitionDirection.Backward)
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
            }
        }
        
        #region ViewTransition
        /// <summary>
        /// Forward ends in zoomed first person; any other direction gives plain first person.
        /// </summary>
        public override ViewType GetTargetView()
        {
            if(_direction == TransitionDirection.Forward)
            {
                return ViewType.FirstPersonZooming;
            }
            return ViewType.FirstPerson;
        }
        
        protected override void OnUpdate()
        {
            // show/hide scope
            if(!_scopeMessageSent)
            {
                // The comparison is strictly greater-than, and each direction uses only its own
                // threshold. For example, going forward with an appearance time of 0.2, Zoomed is
                // sent on the first update after 0.2 s have passed.
                if(_direction == TransitionDirection.Forward && _timePassed > _scopeAppearanceTime)
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
                    _scopeMessageSent = true;
                }
                else if(_direction == TransitionDirection.Backward && _timePassed > _scopeDisappearanceTime)
                {
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
                    _scopeMessageSent = true;
                }
            }
            
            // disappear/appear weapon
            if(!_weaponMessageSent)
            {
                // Forward waits for the disappearance time before hiding the weapon; backward
                // waits for the appearance time before showing it.
                if(_direction == TransitionDirection.Forward && _timePassed > _weaponDisappearanceTime)
                {
                    GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
                    _weaponMessageSent = true;
                }
                else if(_direction == TransitionDirection.Backward && _timePassed > _weaponAppearanceTime)
                {
                    GameMessenger.Get<MessageStartWeaponAppearance>().Send();
                    _weaponMessageSent = true;
                }
            }
        }
        #endregion

        #region Implementation of ISubscriber
        public void OnStopWeaponAppearance()
        {
            _weaponMessageReceived = true;
        }
        #endregion

        #region Implementation of ISubscriber
        public void OnStopWeaponDisappearance()
        {
            _weaponMessageReceived = true;
        }
        #endregion

        protected override bool IsFinished()
        {
            return _scopeMessageSent && _weaponMessageReceived;
        }
    }
}
