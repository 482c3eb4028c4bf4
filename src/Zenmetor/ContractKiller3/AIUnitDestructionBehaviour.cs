
/*
 * Replaces a dying AI unit with a reusable ragdoll corpse. Init creates the corpse from the prefab
 * only the first time and keeps it hidden after every Init. Destructed shows and initialises the
 * corpse and drops the unit's weapon. It then deactivates the unit and returns it to the level's
 * unit pool.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIUnitDestructionBehaviour : CharacterActor.DestructionBehaviour
    {
        private CorpseActor _corpse;

        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);

            Assertion.Check(actor is Actor.DestructibleActor);

            // Cleanup leaves the corpse alone, so later Init calls on the same behaviour reuse it
            // instead of loading the prefab again.
            if (_corpse == null)
            {
                _corpse = Utils.LoadAndInstantiate("Units/Prefabs/CommonCorpse").GetComponent<CorpseActor>();
                _corpse.PrepareRagdoll(actor);
            }

            _corpse.gameObject.SetActive(false);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // don't clean up. Corpses are re-used
        }

        protected override void Destructed(Actor.DestructibleActor actor, Destructible.IWeapon weapon, Destructible.DamageDescription damage, Destructible.Hitable hitable)
        {
            _corpse.gameObject.SetActive(true);
            _corpse.Init(actor, hitable, damage, weapon);

            AIWeapon corpseWeapon = actor.GetComponentInChildren<AIWeapon>();
            if (corpseWeapon != null)
            {
                corpseWeapon.Drop();
                // When the corpse disappears, the dropped weapon is hidden only if the actor has
                // no destructible or is still destructed; otherwise the weapon is left active.
                _corpse.Disappearing += () =>
                    {
                        if (actor.destructible == null || actor.destructible.isDestructed)
                            corpseWeapon.gameObject.SetActive(false);
                    };

            }

            // deactivate this unit and put corpse instead of it
            actor.Deactivate();
            // The cast gives null if the actor is not a Unit, and that null is what gets passed to
            // the pool.
            Level.Instance.UnitsPool.ReturnUnit(actor as Unit);

        }
    }
}
