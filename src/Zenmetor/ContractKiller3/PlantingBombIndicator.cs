/*
 * Shows bomb planting progress as a slider. The start message shows the object and resets the bar
 * to zero, and each progress message writes its value straight into the slider. Both messages are
 * subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlantingBombIndicator : MonoBehaviour, MessageBombPlantingStarted.ISubscriber, MessageBombPlantingProgress.ISubscriber
    {
        public UISlider _bar;

        //  Behaviour implementation
        //   ||                   ||
        //  \||/                 \||/
        //   \/                   \/
        private void Start()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingProgress>().Subscribe(this);
        }
        private void OnDestroy()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
            GameMessenger.Get<MessageBombPlantingProgress>().Unsubscribe(this);
        }

        //  Private methods
        //   ||          ||
        //  \||/        \||/
        //   \/          \/
        private void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
        private void SetValue(float t)
        {
            SetBarValue(t);
        }
        private void SetBarValue(float t)
        {
            _bar.value = t;
        }

        //  Messages
        //   ||    ||
        //  \||/  \||/
        //   \/    \/
        public void OnBombPlantingStarted()
        {
            // The reset to zero replaces any value left from an earlier planting before new
            // progress arrives.
            SetVisible(true);
            SetValue(0);
        }
        public void OnBombPlantingProgress(float t)
        {
            // The progress value goes to the slider unchanged.
            SetValue(t);
        }
    }
}
