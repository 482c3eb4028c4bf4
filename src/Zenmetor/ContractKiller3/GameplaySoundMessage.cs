/*
 * Broadcast message that passes a sound and a world position to each subscriber's OnPlaySound;
 * GameplaySoundManager is the listener.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class GameplaySoundMessage : Message
    {
        public void Send(GameplaySoundManager.Sound sound, Vector3 pos)
        {
            base.SendAll(m => (m as ISubscriber).OnPlaySound(sound, pos));
        }

        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlaySound(GameplaySoundManager.Sound sound, Vector3 pos);
        }
    }
}
