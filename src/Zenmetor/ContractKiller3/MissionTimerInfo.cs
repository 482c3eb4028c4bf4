/*
 * Shows the mission countdown. The object hides on Start and appears with the first non-negative
 * remaining time, which updates the timer label. Negative times are ignored, and a time-updated
 * message plays the change animation.
 */
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class MissionTimerInfo : MonoBehaviour, MessageMissionTimeRemaining.ISubscriber, MessageMissionTimeUpdated.ISubscriber
    {
        public UITimerLabel Timer;
        public UIAnimationAutoPlay ChangeAnimation;


        private void Start()
        {
            // Deactivated before subscribing, so the timer stays hidden until a time arrives.
            gameObject.SetActive(false);
            GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessageMissionTimeUpdated>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnMissionTimeRemaining(int time)
        {
            if (time >= 0)
            {
                if (!gameObject.activeSelf)
                    gameObject.SetActive(true);

                Timer.UpdateTimer(time);
            }
        }

        public void OnMissionTimeUpdated()
        {
            ChangeAnimation.Play();
        }
    }
}
