/*
 * Asks the player to tap the bomb target. The hint is hidden while planting is in progress and
 * shown again if planting is interrupted. The step completes when a bomb-planted message arrives.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapBombTarget : TutorialStep,
        MessageBombPlanted.ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageBombPlantingInterrupted.ISubscriber
    {
        protected override void OnStart()
        {
            ShowAll();
            HideConsumables();

            hud.Message.ShowLocalized("LID_TM_TAP_BOMB_TARGET");

            _bombPlanted = false;
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            // A single call drops all three bomb subscriptions for this step.
            GameMessenger.UnsubscribeFromAll(this);
        }

        protected override bool IsComplete()
        {
            return _bombPlanted;
        }

        public void OnBombPlanted()
        {
            _bombPlanted = true;
        }

        public void OnBombPlantingStarted()
        {
            // Only the hint is hidden here. Completion still waits for OnBombPlanted.
            hud.Message.Hide();
        }

        public void OnBombPlantingInterrupted()
        {
            // Restores the same hint that OnStart showed.
            hud.Message.ShowLocalized("LID_TM_TAP_BOMB_TARGET");
        }

        private bool _bombPlanted;
    }
}
