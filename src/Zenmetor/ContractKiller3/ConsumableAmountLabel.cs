/*
 * Keeps a label showing the amount of one countable item type. It subscribes to amount-change
 * messages on Start and unsubscribes on destroy. The text is rewritten only for messages whose id
 * matches the configured type. UpdateLabel() can also pull the current amount from the rules
 * directly.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UILabel))]
    public class ConsumableAmountLabel : MonoBehaviour, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
    {
        public Model.CountableItem.Type Type;

        private string _id;
        private LabelLocalization _label;

        public void UpdateLabel()
        {
            UpdateLabel(Env.play.rules.GetAmount(Type));
        }

        public void UpdateLabel(int amount)
        {
            // Does nothing if Awake found no LabelLocalization.
            if(_label != null)
            {
                _label.nonLocalizedText = amount.ToString();
            }
        }

        void Awake()
        {
            _label = gameObject.GetComponent<LabelLocalization>();
        }

        void Start()
        {
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        // `MessageCountableAmountChanged`
        public void OnCountableAmountChanged(string id, int amount)
        {
            if (id == Model.CountableItem.id(Type))
            {
                UpdateLabel(amount);
            }
        }
    }
}
