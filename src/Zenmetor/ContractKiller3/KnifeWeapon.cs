/*
 * A throwing knife that hands the throw to the player's throwing behaviour. It rebuilds its damage
 * with the strength that behaviour returns. The knife damages only the target it was homing on,
 * and only human, non-boss AI units that are vulnerable to knives.
 */
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;
using Zenmetor.Actor;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class KnifeWeapon : ThrowableWeapon
    {
        #region const
        private const float THROWING_STRENGTH = 1.0f;
        #endregion

        #region API
        
        public void Init(KnifeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);
        }

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, System.Action onComplete)
        {
            // Assumes the owner is a PlayerUnit; the returned strength is carried into the damage
            // description below.
            var strength = (owner as PlayerUnit).throwingBehaviour.Throw(direction, target, onComplete);

            // Copies the existing damage values and adds a fixed 1.0 and the throw strength, so
            // each throw replaces the previous description.
            _damage = new KnifeDamageDescription(
                _damage.damage, 
                _damage.human_multiplier, 
                _damage.turrets_multiplier, 
                _damage.explosives_multiplier, 
                _damage.stun,
                1.0f,
                strength);

            _throwableSounds.Play(_throwSoundId, this.transform.position);
        }

        #endregion

        #region ThrowableWeapon

        protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            List<DestructibleActor> results = new List<DestructibleActor>();

            // Non-knife throwables, and knives without a target, produce an empty list and so
            // damage nothing.
            var _knifeThrowable = throwable as KnifeThrowableObject;

            if (_knifeThrowable == null)
                return results;

            if(_knifeThrowable.Target != null)
            {
                results.Add(_knifeThrowable.Target);
            }

            return results;
        }

        protected override bool IsAcceptableUnitType(Zenmetor.Actor.DestructibleActor actor)
        {
            // All four checks must pass: an AI unit that is human, knife-vulnerable by settings,
            // and not a boss.
            return actor is BaseAIUnit && (actor as BaseAIUnit).IsHuman && (actor as BaseAIUnit).settings.knife_vulnerability && !(actor as BaseAIUnit).IsBoss;
        }

        public override void SendMessageUnitPlatePart(bool visible, Unit unit)
        {
            _messageUnitPlatePart.Send(UnitPlate.PlateType.Knife, visible, unit);
        }

        #endregion
    }
}
