/*
 * Cover tutorial. It shows and focuses the cover button and keeps the weapon visible but locked.
 * The step completes on a Crouch press, or at once when the current weapon has no ammo. Finishing
 * reports analytics, clears focus and turns the crosshair back on.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapCoverButton : TutorialStep, MessageInput.ISubscriber
    {
        protected override string Text()
        {
            return "LID_TM_COVER";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.CoverButton);
            // The weapon stays visible but locked, so only the cover button can be used.
            ShowAndLock(TutorialElements.ItemType.Weapon);
            hud.Focus.FocusOn(TutorialElements.ItemType.CoverButton);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.CoverButton),
                UIWidget.Pivot.TopLeft);
            hud.Message.Show(LocalizedText);

            // Reads the ammo of the player's current weapon. This needs a live gameplay controller
            // when the step starts.
            int ammo = GameplayController.PlayerController.WeaponController.CurrentWeapon.ammo;
            // Example: with 5 rounds the step waits for a Crouch press. With 0 it is complete at
            // once and no input subscription is made.
            if (ammo > 0)
            {
                _coverButtonPressed = false;
                GameMessenger.Get<MessageInput>().Subscribe(this);
            }
            else
            {
                _coverButtonPressed = true;
            }
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_GET_COVER);
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            // Turns the crosshair back on, in case an earlier step hid it.
            GameMessenger.Get<MessageCrosshairVisibility>().Send(true);
        }

        protected override bool IsComplete()
        {
            return _coverButtonPressed;
        }

        //Zenmetor.ContractKiller3.MessageInput.ISubscriber impl
        //=================================================

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            switch (inputType)
            {
                // The cover button arrives as Crouch input. Only a press counts, and a release is
                // ignored.
                case MessageInput.Type.Crouch:
                    if (pressed)
                        _coverButtonPressed = true;
                    break;
            }
        }

        private bool _coverButtonPressed;
    }
}
