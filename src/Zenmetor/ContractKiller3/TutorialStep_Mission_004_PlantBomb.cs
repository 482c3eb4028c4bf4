/*
 * Shows the plant-bomb message and waits for a bomb-planted message; it subscribes on start, then
 * unsubscribes and hides the message on finish. The analytics step is recorded in the handler, so
 * every bomb-planted message received while subscribed records it again.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_004_PlantBomb : TutorialStep, Message.ISubscriber, MessageBombPlanted.ISubscriber {
        private bool _bombPlanted;
        public TutorialStep_Mission_004_PlantBomb() {
        }
        protected override string Text() {
            return "LID_TAP_TO_PLANT_BOMB";
        }
        protected override void OnStart() {
            hud.Message.Show(LocalizedText);
            _bombPlanted = false;
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
        }
        protected override void OnFinish() {
            hud.Message.Hide();
            GameMessenger.Get<MessageBombPlanted>().Unsubscribe(this);
        }
        protected override bool IsComplete() {
            return _bombPlanted;
        }
        public void OnBombPlanted() {
            _bombPlanted = true;
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_BOMB_PLANTED);
        }
    }
}
