/*
 * Shows or hides a tutorial arrow on this object when a TutorialBarrelArrowVisibilityMessage
 * arrives; it subscribes in Start and unsubscribes in OnDestroy. The arrow is created from
 * ArrowPrefab on the first message and reused after that.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialBarrelArrow : MonoBehaviour, Message.ISubscriber, TutorialBarrelArrowVisibilityMessage.ISubscriber
    {
        public GameObject ArrowPrefab;
        private GameObject _arrow;

        private void Start()
        {
            GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<TutorialBarrelArrowVisibilityMessage>().Unsubscribe(this);
        }

        public void TutorialBarrelArrowVisibilityChanged(bool visible)
        {
            if (_arrow == null)
            {
                _arrow = LoadAndAttach(ArrowPrefab, transform);
            }

            _arrow.SetActive(visible);
        }

        static private GameObject LoadAndAttach(GameObject prefab, Transform parentTransform)
        {
            GameObject result = Object.Instantiate(prefab) as GameObject;
            // Assigning parent keeps the world position, so localPosition is zeroed next to place
            // the arrow on this object's origin.
            result.transform.parent = parentTransform;
            result.transform.localPosition = Vector3.zero;
            return result;
        }
    }
}
