/*
 * Shows the HUD scope of the weapon the player switches to. When a weapon change starts, the
 * previous scope is deactivated. The new weapon's HudScope is then placed under this object and
 * activated. A null weapon only hides the current scope.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class ScopesHandler : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber
    {
        private GameObject _scope;


        private void Start()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
        {
            HideCurrentScope();

            if (weapon != null)
            {
                ShowScopeFrom(weapon);
            }
        }

        private void HideCurrentScope()
        {
            if (_scope != null)
            {
                _scope.SetActive(false);
            }

            // Cleared so a later hide never touches a scope from an earlier weapon.
            _scope = null;
        }

        private void ShowScopeFrom(PlayerWeapon weapon)
        {
            _scope = weapon.HudScope;
            Utils.PlaceUnderAndApplyLayer(_scope, transform);
            _scope.SetActive(true);
        }
    }
}
