/*
 * Shows or hides its object on a visibility message and keeps the last value in Visible, which
 * starts false. It subscribes in Awake and unsubscribes in OnDestroy, so the subscription stays in
 * place while the object is inactive.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponSwitchButtonVisibility : MonoBehaviour, Message.ISubscriber, MessageWeaponSwitchButtonVisibility.ISubscriber
    {
        private bool _visible;

        public bool Visible
        {
            get { return _visible; }
        }

        private void Awake()
        {
            _visible = false;
            GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Unsubscribe(this);
        }

        #region MessageWeaponSwitchButtonVisibility.ISubscriber

        public void OnWeaponSwitchButtonVisibility(bool visible)
        {
            _visible = visible;
            gameObject.SetActive(visible);
        }

        #endregion
    }
}
