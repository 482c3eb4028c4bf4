/*
 * Shows and focuses the weapon switch button with a hint key given by the caller. The step
 * completes on the first finished player weapon change.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapSwitchButton : TutorialStep, MessagePlayerWeaponChangeFinished.ISubscriber
    {
        public TutorialStep_TapSwitchButton(string message)
        {
            _message = message;
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.SwitchWeaponButton);
            hud.Focus.FocusOn(TutorialElements.ItemType.SwitchWeaponButton);
            // _message is shown through ShowLocalized, so it must be a localization key and not
            // display text.
            hud.Message.ShowLocalized(_message);
            _weaponSwitched = false;
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _weaponSwitched;
        }

        public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
        {
            // Any finished weapon change counts. The handler ignores which weapon was chosen.
            _weaponSwitched = true;
        }

        private bool _weaponSwitched;
        private readonly string _message;
    }
}
