/*
 * Teaches the first kill. Fire and zoom are unlocked. After each finished view change the arrow
 * and focus move to the zoom button outside zoom, or to the fire button while zoomed. The step
 * completes on the first unit-died message. Finishing reports the kill, releases fire input and
 * drops all three subscriptions.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapShootToKill : TutorialStep, MessageUnitDied.ISubscriber,
        MessageAmmoChanged.ISubscriber, MessageViewChangeFinished.ISubscriber
    {
        protected override string Text()
        {
            return "LID_TM_SHOT";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            ShowAndUnlock(TutorialElements.ItemType.ZoomButton);
            // Focus starts on the fire button, and view changes move it afterwards.
            FocusOnFireButton();
            hud.Message.Show(LocalizedText);

            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageAmmoChanged>().Subscribe(this);

            _shotOccured = false;
            _enemyKilled = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_ENEMY1_KILLED);
            hud.Focus.ClearFocus();
            // A fire release is sent so the weapon does not keep firing after the step ends.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);

            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageAmmoChanged>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _enemyKilled;
        }

        //  MessageUnitDied.ISubscriber implementation
        //  ==========================================

        public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            // Any unit death completes the step. The handler does not check which unit died or
            // which weapon was used.
            _enemyKilled = true;
        }

        // MessageViewChangeFinished.ISubscriber implementation
        // ====================================================

        public void OnViewChangeFinished(ViewType viewType)
        {
            switch (viewType)
            {
                // Both unzoomed views point the player to the zoom button. The zoomed view points
                // back to fire.
                case ViewType.FirstPerson:
                case ViewType.ThirdPerson:
                    FocusOnZoomButton();
                    break;
                case ViewType.FirstPersonZooming:
                    FocusOnFireButton();
                    break;
            }
        }

        //MessageAmmoChanged.ISubscriber
        //==============================

        public void OnAmmoChanged(Zenmetor.Actor.IAmmoWeapon weapon, int ammo, int ammoCapacity)
        {
            // Set on the first ammo change of a PlayerWeapon. Ammo changes from other weapons are
            // ignored.
            if (!_shotOccured && weapon is PlayerWeapon)
            {
                _shotOccured = true;
            }
        }

        private void FocusOnFireButton()
        {
            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);
        }

        private void FocusOnZoomButton()
        {
            hud.Focus.FocusOn(TutorialElements.ItemType.ZoomButton);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton), UIWidget.Pivot.TopRight);
        }

        private bool _enemyKilled;
        private bool _shotOccured;
    }
}
