/*
 * Teaches a cover move. The given HUD element is shown, unlocked and focused, the arrow points at
 * it with the given pivot, and the localized message is shown. Node-change start and finish
 * messages are subscribed in OnStart and unsubscribed in OnFinish. A start message hides the
 * message and arrow, and a finish message completes the step.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_ChangeCover : TutorialStep, Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber {
        private readonly TutorialElements.ItemType _itemType;
        private readonly string _message;
        private readonly UIWidget.Pivot _arrowPivot;
        private bool _nodeChanged;
        /// <summary>
        /// itemType picks the element to highlight, arrowPivot sets the arrow's anchor on it, and
        /// message is the key returned by Text.
        /// </summary>
        public TutorialStep_ChangeCover(TutorialElements.ItemType itemType, UIWidget.Pivot arrowPivot, string message) {
            _itemType = itemType;
            _arrowPivot = arrowPivot;
            _message = message;
        }
        protected override string Text() {
            return _message;
        }
        protected override void OnStart() {
            ShowAndUnlock(_itemType);
            hud.Focus.FocusOn(_itemType);
            hud.Arrow.PointAt(hud.Elements.GetFirst(_itemType), _arrowPivot);
            hud.Message.Show(LocalizedText);
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
        }
        protected override void OnFinish() {
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
        }
        protected override bool IsComplete() {
            return _nodeChanged;
        }
        public void OnPlayerNodeChangeStarted(PlayerNode node) {
            hud.Message.Hide();
            hud.Arrow.Hide();
        }
        public void OnPlayerNodeChangeFinished(PlayerNode node) {
            _nodeChanged = true;
        }
    }
}
