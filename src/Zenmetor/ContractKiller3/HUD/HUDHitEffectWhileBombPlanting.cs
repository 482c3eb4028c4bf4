/*
 * Shows a hit flash only while the player is planting a bomb. A planting-started message clears
 * any leftover flash and opens the window, and an interrupted or planted message closes it. Each
 * projectile hit inside the window snaps the element to full alpha and lets HUDElementVisibility
 * fade it out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(HUDElementVisibility))]
    public class HUDHitEffectWhileBombPlanting : MonoBehaviour, 
        MessageBombPlanted.ISubscriber, MessageBombPlantingInterrupted.ISubscriber, MessageBombPlantingStarted.ISubscriber, 
        MessagePlayerHitByProjectile.ISubscriber
    {
        HUDElementVisibility _visibility;
        /// <summary>
        /// True only between planting start and its completion or interruption. It is false from
        /// Awake onward.
        /// </summary>
        bool _canBeShown;

        void Awake()
        {
            _visibility = GetComponent<HUDElementVisibility>();
            _canBeShown = false;

            GameMessenger.Get<MessagePlayerHitByProjectile>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        #region MessagePlayerHitByProjectile.ISubscriber implementation

        public void OnPlayerHittedByProjectile(Vector3 sourcePos)
        {
            if (!_canBeShown)
                return;

            // Setting Visible first puts the alpha at 1, so every hit restarts the fade from full,
            // even in the middle of a fade.
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
        }

        #endregion

        #region MessageBombPlanting messages

        public void OnBombPlantingStarted()
        {
            _canBeShown = true;
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Invisible);
        }

        public void OnBombPlantingInterrupted()
        {
            _canBeShown = false;
        }

        public void OnBombPlanted()
        {
            _canBeShown = false;
        }

        #endregion
    }
}
