/*
 * Plays the crosshair hit animation whenever a unit other than the player is damaged, whatever the
 * weapon. Enabling the object stops any blink left running from before.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HitBlinkCrosshair : MonoBehaviour, 
        MessageUnitDamaged.ISubscriber
    {
        #region PublicVariables

        public UIAnimation.UIAnimation HitAnimation;

        #endregion
        #region UnityMethods

        void Start()
        {
            GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageUnitDamaged>().Unsubscribe(this);
        }

        void OnEnable()
        {
            HitAnimation.Stop();
        }

        #endregion

        public void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            if (!(unit is PlayerUnit))
                HitAnimation.ForcePlay();
        }
    }
}
