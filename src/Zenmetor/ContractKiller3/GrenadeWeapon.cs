/*
 * Configures a thrown grenade and applies its effects where the throw lands. Init reads the blast
 * radius and type from the reference data and picks the matching unit-plate icon. When the
 * throwable arrives, explosive objects in the radius take this weapon's damage, and an explosion
 * message is broadcast. Affected actors are taken from the owner's current room.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeWeapon : ThrowableWeapon
    {
        public enum Type
        {
            Frag,
            EMP,
            Sticky
        }

        #region fields

        private float _affectedRadius;
        private Type _type;
        private UnitPlate.PlateType _plateType;
        #endregion

        #region API

        public virtual void Init(GrenadeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);

            _affectedRadius = weaponRef.affected_radius;

            // Enum.Parse is case-sensitive here and throws if the type string matches no member.
            _type = (Type)Enum.Parse(typeof(Type), weaponRef.type);

            switch(_type)
            {
                case Type.Frag:
                    _plateType = UnitPlate.PlateType.FragGenade;
                    break;
                case Type.EMP:
                    _plateType = UnitPlate.PlateType.EMPGrenade;
                    break;
                case Type.Sticky:
                    _plateType = UnitPlate.PlateType.StickyGrenade;
                    break;
            }
        }

        #endregion

        #region ThrowableWeapon

        protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
        {
            Vector3 position = throwable.transform.position;

            // Assumes the owner is a Unit that is in a room; the query is centered on where the
            // throwable ended up.
            return (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetActorsInRadius(position, _affectedRadius);
        }

        protected override bool IsAcceptableUnitType(Zenmetor.Actor.DestructibleActor actor)
        {
            // Only Units that accept sticky grenades qualify; that check applies to every grenade
            // type.
            return actor is Unit && (actor as Unit).IsAcceptingStickyGrenade;
        }

        public override void SendMessageUnitPlatePart(bool visible, Unit unit)
        {
            _messageUnitPlatePart.Send(_plateType, visible, unit);
        }

        #endregion

        #region Weapon

        protected override void OnReachDestination(ThrowableObject throwable)
        {
            base.OnReachDestination(throwable);

            // A radius of zero or less skips the explosive search, but the explosion message below
            // is still sent.
            if (_affectedRadius > 0.0f)
            {
                var destructibles = Utils.GetObjectsInRadius(_affectedRadius, throwable.transform.position);

                if (destructibles.Length > 0)
                {
                    // The objects found in the radius are filtered to explosives, and each one is
                    // damaged with this weapon's damage.
                    var explosive = GetAffectedExplosive(destructibles);
                    foreach (var item in explosive)
                    {
                        item.destructible.ReceiveDamage(this, _damage, item.destructible);
                    }
                }
            }

            GameMessenger.Get<MessageExplosionOccured>().Send();
        }

        #endregion
    }
}
