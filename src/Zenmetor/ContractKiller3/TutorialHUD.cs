/*
 * Groups the tutorial HUD parts. Activate turns each assigned part on, hides the hands and clears
 * the message. It then broadcasts TutorialHUDStartedMessage carrying this HUD, which listeners
 * keep as their HUD reference. Deactivate turns the parts off and broadcasts
 * TutorialHUDDestroyedMessage.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialHUD : MonoBehaviour
    {
        public TutorialHands Hands;
        public GUIMessage Message;
        public TutorialElements Elements;
        public TutorialTouchInput TouchInput;
        public TutorialFocus Focus;

        /// <summary>
        /// The arrow is a shared singleton, not a field, and is not switched on or off with the
        /// other parts.
        /// </summary>
        public TutorialArrow Arrow
        {
            get { return TutorialArrow.Instance; }
        }

        public void Activate()
        {
            ActivateEntity(Hands);
            ActivateEntity(Message);
            ActivateEntity(Elements);
            ActivateEntity(TouchInput);
            ActivateEntity(Focus);

            if (Hands != null)
            {
                Hands.Hide();
            }

            if (Message != null)
            {
                Message.Clear();
            }

            GameMessenger.Get<TutorialHUDStartedMessage>().Send(this);
        }

        public void Deactivate()
        {
            // Message is activated in Activate but not listed here, so it is left as it is.
            DeactivateEntity(Hands);
            DeactivateEntity(Elements);
            DeactivateEntity(TouchInput);
            DeactivateEntity(Focus);

            GameMessenger.Get<TutorialHUDDestroyedMessage>().Send();
        }

        private void Awake()
        {
            // Focus is wired to Elements in Awake, before any Activate call.
            if (Focus != null)
            {
                Focus.SetElements(Elements);
            }
        }

        private void ActivateEntity(ITutorialEntity entity)
        {
            // This compares the interface reference, which does not use Unity's overloaded ==, so
            // unassigned fields are skipped but destroyed components are not.
            if (entity != null)
            {
                entity.Activate();
            }
        }

        private void DeactivateEntity(ITutorialEntity entity)
        {
            if (entity != null)
            {
                entity.Deactivate();
            }
        }
    }
}
