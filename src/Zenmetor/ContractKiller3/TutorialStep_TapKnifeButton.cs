/*
 * Base knife step, also subclassed for mission 004. It shows and focuses the knife button and
 * completes once the HUD enters the knife throwing state.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapKnifeButton : TutorialStep, MessageHUDState.ISubscriber
    {
        public TutorialStep_TapKnifeButton() { }

        protected override string Text()
        {
            return "LID_TM_CHOOSE_KNIFE";
        }

        protected override void OnStart()
        {
            HideAll();
            // KnifeButon is the element name exactly as it is declared.
            ShowAndUnlock(TutorialElements.ItemType.KnifeButon);
            hud.Focus.FocusOn(TutorialElements.ItemType.KnifeButon);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.KnifeButon), UIWidget.Pivot.TopRight);
            hud.Message.Show(LocalizedText);

            _readyToThrow = false;
            // Subscribing after the reset means only HUD changes from this point on can complete
            // the step.
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _readyToThrow;
        }

        //  MessageHUDState.ISubscriber implementation
        //  ==========================================

        public void OnHUDStateChanged(HUDState state)
        {
            // Other states are ignored, and once the flag is set it is never cleared.
            if (state == HUDState.KnifeThrowing)
                _readyToThrow = true;
        }

        private bool _readyToThrow;
    }
}
