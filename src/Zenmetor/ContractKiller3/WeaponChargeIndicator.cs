/*
 * Shows the charge level of a charging weapon as marked dots and a number. Switching to a
 * ChargingPlayerWeapon rebuilds the dots to fit BarWidth. Charge messages mark dots from a 0 to 1
 * fraction, and a fire input with such a weapon clears the display. The object hides itself at
 * zero charge, but its messenger subscriptions stay until OnDestroy.
 */
using Zenmetor.ContractKiller3;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargeIndicator : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber, MessageWeaponCharging.ISubscriber
    {
        public ProgressDotsControl  ProgressControl;
        public LabelLocalization    Label;
        public int                  BarWidth;
        public int                  Spacing;

        private bool                _enabled;
        private int                 _maxCharges;
        private int                 _pieceWidth;
        
        private void Start()
        {
            _enabled = false;
            SetVisible(false);

            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageWeaponCharging>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        private void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }

        private void SetValue(float t)
        {
            // The fraction is floored to whole charges, so t = 0.7 with 3 charges gives 2.
            SetValue(Mathf.FloorToInt(t * _maxCharges));
        }

        private void SetValue(int charge)
        {
            // Zero charge hides the indicator. Mark receives the charge minus one as a dot index,
            // so two charges mark index 1.
            SetVisible(charge > 0);

            ProgressControl.Mark(charge - 1);
            Label.nonLocalizedText = (charge > 0) ? charge.ToString() : string.Empty;
        }

        #region MessagePlayerWeaponChangeStarted.ISubscriber

        public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
        {
            var chargingWeapon = newWeapon as ChargingPlayerWeapon;
            if (chargingWeapon != null)
            {
                _enabled = true;
                _maxCharges = chargingWeapon.max_charges;
                // Divides the bar space left after the gaps. BarWidth 100, Spacing 4 and 3 charges
                // give (100 - 8) / 3 = 30 in integer division, and the dots are spaced 34 apart.
                var width = Mathf.FloorToInt((BarWidth - (_maxCharges - 1) * Spacing) / _maxCharges);

                ProgressControl.Offset = Spacing + width;
                ProgressControl.Create(_maxCharges);

                foreach(var piece in ProgressControl.Dots)
                {
                    WeaponChargePiece chargePiece = piece as WeaponChargePiece;
                    chargePiece.SetWidth(width);
                }
            }
            else
            {
                _enabled = false;
            }
        }

        #endregion

        #region MessageInput.ISubscriber

        /// <summary>
        /// Any fire input, press or release, resets the display while a charging weapon is
        /// equipped.
        /// </summary>
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (_enabled && inputType == MessageInput.Type.Fire)
            {
                SetValue(0);
            }
        }

        #endregion

        #region MessageWeaponCharging.ISubscriber

        public void OnWeaponCharging(float t)
        {
            SetValue(t);
        }

        #endregion
    }
}
