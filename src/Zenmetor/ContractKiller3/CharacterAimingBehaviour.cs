/*
 * Abstract aiming behaviour tied to the actor's weapon component. On its first Init it subscribes
 * to weapon changes and replays the already equipped weapon, so subclasses start in step with it.
 * Subclasses report aim changes through AimingStateChanged, which passes the owning actor to
 * listeners.
 */
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using System;

namespace Zenmetor.ContractKiller3 {
    public abstract class CharacterAimingBehaviour : LookingBehaviour {

        public abstract bool isAimed { get; }

        public event Action<bool, Actor.Actor> aimingStateChangedEvent;

        public override void Init(Actor.Actor actor) {
            if(!isInitialized) {
                base.Init(actor);
                Assertion.Check(actor is Actor.IActorWeapon && (actor as Actor.IActorWeapon).weaponBehaviour != null);
                var weaponBehaviour = (actor as Actor.IActorWeapon).weaponBehaviour;
                weaponBehaviour.weaponChangedEvent += WeaponChanged;
                if (weaponBehaviour.weapon != null) {
                    // Passing null as the old weapon lets WeaponChanged treat the weapon that is
                    // already equipped as a fresh switch.
                    WeaponChanged(weaponBehaviour.weapon, null);
                }
            }
        }

        protected abstract void WeaponChanged(IWeapon newWeapon, IWeapon oldWeapon);

        protected void AimingStateChanged(bool aiming) {
            if (aimingStateChangedEvent != null) {
                aimingStateChangedEvent(aiming, actor);
            }
        }
    }
}
