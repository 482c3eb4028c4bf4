using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// On level load, limits UICamera events to the HUD layer once, then removes itself.
    /// </summary>
    public class HUDEnabler : MonoBehaviour,
        LevelLoadedMessage.ISubscriber
    {
        void Start()
        {
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
        }

        public void OnLevelLoaded()
        {
            //this is neccessary, because using 'Right/Left' can cause touch input conflicts in menu (when clicking on left part of screen (like it is in menu) it triggers player input)
            GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("HUD");
            // Destroys only this component; the camera object stays.
            GameObject.Destroy(this);
        }
    }
}
