/*
 * Builds weapon instances from prefabs named in data records. Player weapons get their descriptor,
 * owner and team collision layers. AI weapons get a property set filled from a guard record, which
 * is then passed to Init. LoadModel instantiates the prefab, finds the requested weapon component
 * in it, and asserts that both steps succeeded.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public static class WeaponConfigurator
    {
        public static PlayerWeapon CreatePlayerWeaponInstance(PlayerWeaponDescriptor descriptor, DestructibleActor actor)
        {
            // The third-person prefab is used; the layers are set after the owner is assigned.
            PlayerWeapon result = LoadModel<PlayerWeapon>(descriptor.prefab_third_view);
            result.SetDescriptor(descriptor);
            result.owner = actor;
            SetupWeaponLayersForActor(result, actor);
            return result;
        }

        public static AIWeapon CreateAIWeaponInstance(Zenmetor.ContractKiller3.Model.GuardRef guardRef)
        {
            var result = LoadModel<AIWeapon>(guardRef.prefab_third_view);
            // Values are copied from the guard record. When optional assets exist for the sound
            // tag, a random one of their paths is used instead of the tag itself. RPG weapons get
            // a projectile velocity of 20 and always play the hit effect; other weapons get 150
            // and a quality-based probability.
            var props = new AIWeaponProperties()
                {
                    ammoCapacity = guardRef.clip_size,
                    burstSize = guardRef.bullets_in_burst,
                    damage = guardRef.damage_value,
                    damageInCover = guardRef.cover_damage_value,
                    dispersion = guardRef.dispersion,
                    pelletsPerShot = guardRef.pellets_per_shot,
                    reloadTime = guardRef.reload_time,
                    shotInterval = Utils.GetShotInterval(guardRef.fire_rate),
                    shotSound = Env.play.HasAvailableOptionalAssetsByTag(guardRef.shoot_sound_id) ? UnityExtensions.GetRandom(Env.play.GetAvailableOptionalAssetsByTag(guardRef.shoot_sound_id)).path : guardRef.shoot_sound_id,
                    projectileVelocity = result is AIRpgWeapon ? 20 : 150,
                    playHitEffectProbability = result is AIRpgWeapon ? 1 : Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability,
                    fullDamageRadius = guardRef.explosion_inner_radius,
                    reducedDamageRadius = guardRef.explosion_outer_radius,
                    reducedDamage = guardRef.outer_damage,
                    rocketFlightTime = 2,
                };
            // Init receives the finished property set, after the weapon type checks above have
            // been made.
            result.Init(props);
            return result;
        }

        public static T LoadModel<T>(string path) where T : Weapon
        {
            var model = Utils.LoadAndInstantiate(path);
            Assertion.Check(model != null, "Can't create weapon model with name: {0}", path);
            // The weapon component may be on any child of the instantiated prefab, not only on its
            // root.
            T weapon = model.GetComponentInChildren<T>();
            Assertion.Check(weapon != null, "Can't find portable weapon in object with name: {0}", path);
            return weapon;
        }

        /// <summary>
        /// Only AmmoWeapon instances are changed; other weapons are left as they are.
        /// </summary>
        public static void SetupWeaponLayersForActor(Weapon weapon, DestructibleActor actor)
        {
            var ammoWeapon = weapon as AmmoWeapon;
            if (ammoWeapon != null)
            {
                var otherTeamMask = (int)TeamManager.Instance.GetTeamMask(TeamManager.GetOppositeTeam(actor.team));
                // The opposing team's mask is OR-ed in, so existing collision layers are kept.
                ammoWeapon.collisionLayerMask = (int)ammoWeapon.collisionLayerMask | otherTeamMask;
            }
        }
    }
}
