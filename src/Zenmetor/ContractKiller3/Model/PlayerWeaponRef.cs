/*
 * Reference data for weapons the player equips, decoded from JSON through the ReferenceDB type
 * table: prefab and icon paths, firing, dispersion, recoil, zoom, charging and overheating
 * parameters, and sound ids. CacheReference must run before upgrades are used; it checks that any
 * pack_id resolves and collects every WeaponUpgradeRef whose upgradable_item_id equals this
 * weapon's id. GetSumUpgradeForParameterId then feeds all of those upgrades into the Add method of
 * one new WeaponUpgradeRef per parameter id and caches it, so repeated lookups for the same id
 * return the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;
using JetBrains.Annotations;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class PlayerWeaponRef : WeaponRef, ILocRef, IPackRef, IPlayerWeaponParamsRef, IPowerRef, IShootSoundRef, IStarsRef, IUpgradableRef
    {
        public float bullet_speed;
        public string prefab_third_view;
        public string prefab_store;
        public string prefab_slider;
        public string icon_hud;
        public string icon_upgrades;
        public string hud_scope;
        public string prefab_silencer;
        public string icon_special;
        public string lid_special;
        public string special_back_color;
        public string special_text_color;
        public FireType fire_type;
        public WeaponType type;
        
        /// <summary>
        /// Charge settings, kept as plain fields next to the auto-property parameters below; both
        /// kinds are filled from the reference JSON.
        /// </summary>
        public float damage_per_charge;
        public float charges_per_second;
        public float damage_multiplier_per_charge;
        public float damage_multiplier_uncharged;
        public int max_charges;

        public float fire_rate { get; set; }
        public int clip_size { get; set; }
        public float reload_time { get; set; }

        public float crit_chance { get; set; }
        public float crit_damage_multiplier { get; set; }
        public float crit_cooldown { get; set; }
        public float headshot_damage_multiplier { get; set; }

        public float dispersion { get; set; }

        /// <summary>
        /// The hip-fire dispersion group (base, maximum, per-shot and per-move increases,
        /// per-second decrease) is mirrored one for one by the zoom_ group below.
        /// </summary>
        public float maxDispersion { get; set; }
        public float dispersion_inc_by_shot { get; set; }
        public float dispersion_inc_by_moving { get; set; }
        public float dispersion_dec_per_sec { get; set; }

        public float zoom_dispersion { get; set; }

        public float zoom_maxDispersion { get; set; }
        public float zoom_dispersion_inc_by_shot { get; set; }
        public float zoom_dispersion_inc_by_moving { get; set; }
        public float zoom_dispersion_dec_per_sec { get; set; }

        public float crosshair_wander { get; set; }

        /// <summary>
        /// Recoil also comes in a plain and a zoom_ set, each with vertical and horizontal amounts,
        /// their maximums and a per-second decrease.
        /// </summary>
        public float recoil_vertical { get; set; }
        public float recoil_vertical_max { get; set; }
        public float recoil_horizontal { get; set; }
        public float recoil_horizontal_max { get; set; }

        public float recoil_dec_per_sec { get; set; }

        public float zoom_recoil_vertical { get; set; }
        public float zoom_recoil_vertical_max { get; set; }
        public float zoom_recoil_horizontal { get; set; }
        public float zoom_recoil_horizontal_max { get; set; }

        public float zoom_recoil_dec_per_sec { get; set; }

        public int bullets_per_shot { get; set; }
        public int bullets_in_burst { get; set; }

        public float damage_delta { get; set; }

        public float zooming_fov { get; set; }
        public float zooming_fov_max { get; set; }
        public float fake_zooming_fov_min_multiplier { get; set; }
        public float fake_zooming_fov_max_multiplier { get; set; }

        public float timeBeforeReloadOnScope { get; set; }

        public float overheat_time { get; set; }
        public float cooling_time { get; set; }
        public float rotate_speed_in_shooting { get; set; }
        public float delay_before_start_shooting { get; set; }
        public float delay_after_stop_shooting { get; set; }

        //explosion with sound and view

        public string explosion_sound_id { get; set; }
        public float explosion_radius { get; set; }

        //common

        public string throwing_object_path { get; set; }
        public float throwing_object_lifetime { get; set; }
        public float throw_strength { get; set; }

        public bool have_scope { get; set; }

        public CountableItem.Type consumableType { get; set; }

        #region Implementation of ILocRef

        public string lid { get; set; }

        #endregion

        #region Implementation of IStarsRef

        public float stars { get; set; }

        #endregion

        #region Implementation of IPackRef

        public string pack_id { get; set; }

        #endregion

        #region Implementation of IShootSoundRef

        public string shoot_sound_id { get; set; }
        public string silenced_shoot_sound_id { get; set; }
        public string reload_sound_id { get; set; }

        #endregion

        /// <summary>
        /// The pack check runs before anything else, so a bad pack_id is reported with this
        /// weapon's id; a null or empty pack_id passes. The base class caching runs last.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            Assertion.Check(string.IsNullOrEmpty(pack_id) || iReference.Find<PackRef>(pack_id) != null, "Wrong pack_id: \"" + pack_id + "\" in PlayerWeaonRef: \"" + id + "\"");
            // Rebuilds the list from all WeaponUpgradeRefs on every call; a weapon with no
            // matching upgrades gets an empty list, not null.
            upgrades = iReference.GetAll<WeaponUpgradeRef>().FindAll(u => u.upgradable_item_id == id).ToList();
            
            base.CacheReference(iReference);
        }

        #region Upgrades

        /// <summary>
        /// Null until CacheReference runs, so GetSumUpgradeForParameterId must not be called before
        /// it.
        /// </summary>
        public List<WeaponUpgradeRef> upgrades { get; private set; }

        /// <summary>
        /// Lazily filled cache keyed by parameter id; an entry is created on the first request for
        /// that id and kept for the life of this reference.
        /// </summary>
        private Dictionary<String, WeaponUpgradeRef> _sumUpgradePerParameter = new Dictionary<string, WeaponUpgradeRef>();
        public WeaponUpgradeRef GetSumUpgradeForParameterId([NotNull] string parameterId)
        {
            WeaponUpgradeRef sumUpgrade;
            // Example: the first call with "damage" builds a WeaponUpgradeRef whose parameter_id
            // is "damage", passes every cached upgrade to its Add, and stores it; a second
            // "damage" call returns that same instance. A null id makes the dictionary lookup
            // throw, in line with the NotNull annotation.
            if (!_sumUpgradePerParameter.TryGetValue(parameterId, out sumUpgrade))
            {
                sumUpgrade = new WeaponUpgradeRef {parameter_id = parameterId};

                upgrades.ForEach(u => sumUpgrade.Add(u));
                
                _sumUpgradePerParameter[parameterId] = sumUpgrade;
            }

            return sumUpgrade;
        }

        #endregion

        #region Implementation of IPlayerWeaponParamsRef

        public float chargingRadius { get; set; }

        #endregion
    }
}
