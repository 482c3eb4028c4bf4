/*
 * Asks the player to tap fire to zoom. It focuses the fire button and completes once a view change
 * into first-person zooming finishes.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapFireToZoom : TutorialStep, MessageViewChangeFinished.ISubscriber
    {
        protected override string Text()
        {
            return "LID_TM_SCOPE";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            hud.Message.Show(LocalizedText);
            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);

            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            // The flag is reset after subscribing. A view change reported in between would be
            // overwritten.
            _viewWasChanged = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_COVER_OUT);
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _viewWasChanged;
        }

        public void OnViewChangeFinished(ViewType viewType)
        {
            // The flag is assigned, not just set, so a later change to another view clears it
            // again if the step has not yet finished.
            _viewWasChanged = (viewType == ViewType.FirstPersonZooming);
        }

        private bool _viewWasChanged;
    }
}
