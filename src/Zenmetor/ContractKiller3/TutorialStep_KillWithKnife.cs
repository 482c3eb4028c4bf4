/*
 * Shows a message and waits for a unit death. On start all HUD elements are hidden, the message
 * for the constructor's key is displayed, and the step subscribes to unit-died messages until it
 * finishes. The first death reported, whatever the weapon or unit, completes it.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.Destructible;
    public class TutorialStep_KillWithKnife : TutorialStep, Message.ISubscriber, MessageUnitDied.ISubscriber {
        private readonly string _message;
        private bool _unitDied;
        public TutorialStep_KillWithKnife(string message) {
            _message = message;
        }
        protected override string Text() {
            return _message;
        }
        protected override void OnStart() {
            HideAll();
            hud.Message.Show(LocalizedText);
            _unitDied = false;
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
        }
        protected override void OnFinish() {
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
        }
        protected override bool IsComplete() {
            return _unitDied;
        }
        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable) {
            _unitDied = true;
        }
    }
}
