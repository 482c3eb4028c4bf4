/*
 * Opens a weapon-given dialog for the weapon id passed to the constructor. The step completes once
 * the dialog's accept callback fires.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_ShowGivenWeapon : TutorialStep
    {
        public TutorialStep_ShowGivenWeapon(string weaponId)
        {
            _weaponId = weaponId;
        }

        protected override void OnStart()
        {
            var weaponGivenDialog = WeaponGivenDialog.Create(_weaponId);
            // The flag is reset before the accept handler is attached, so only an accept from this
            // dialog completes the step.
            _acceptPressed = false;
            weaponGivenDialog.OnAccept += AcceptPressed;
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return _acceptPressed;
        }

        private void AcceptPressed()
        {
            _acceptPressed = true;
        }

        private readonly string _weaponId;
        private bool _acceptPressed;
    }
}
