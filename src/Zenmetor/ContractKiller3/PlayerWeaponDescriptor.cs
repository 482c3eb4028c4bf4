/*
 * Presents one player weapon's reference data together with a list of owned upgrades, for upgrade
 * screens and gameplay. Upgradable stats are computed on each read: the base stat is picked from
 * the reference by parameter id, every upgrade in the list is passed to Add on a new
 * WeaponUpgradeRef tagged with that id, and its parameter_value is added when the ids match. The
 * typed properties at the end send upgradable stats down that path and return the rest straight
 * from the reference. Static helpers find the highest fully upgraded value for one weapon or
 * across a weapon type, and Buy forwards purchases to Env.play.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerWeaponDescriptor : IParameterInfoProvider, IUpgradableParameterInfoProvider
    {
        PlayerWeaponRef _ref;
        /// <summary>
        /// The list object passed to the constructor is kept as is, so AddUpgrade and
        /// RemoveUpgrades also change the caller's list.
        /// </summary>
        List<WeaponUpgradeRef> _upgrades;

        AccuracyDataProvider _accuracyDataProvider;

        #region Constructor

        public PlayerWeaponDescriptor(string id, List<WeaponUpgradeRef> upgrades)
        {
            // The id must name a PlayerWeaponRef in the reference data; every later read goes
            // through this ref.
            _ref = Env.play.reference.Get<PlayerWeaponRef>(id);
            _upgrades = upgrades;
            // Accuracy sets are built once here and shared by both accuracy properties.
            _accuracyDataProvider = new AccuracyDataProvider(_ref);
        }

        #endregion

        #region Interface IParameterInfoProvider

        public IUpgradableRef Ref
        {
            get { return _ref; }
        }

        public string Id
        {
            get { return _ref.id; }
        }

        #endregion

        #region Interface IUpgradableParameterInfoProvider

        public PlayerWeaponRef WeaponRef
        {
            get { return _ref; }
        }

        public float Tier
        {
            get { return _ref.stars; }
        }

        public int UpgradeTier
        {
            // Weapons report a fixed upgrade tier of 1; the star rating is exposed as Tier
            // instead.
            get { return 1; }
        }

        public BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public string GetLocalizedName()
        {
            return Strings.GetString(Ref.lid);
        }

        public string GetCategoryName()
        {
            return Strings.GetString(Env.play.GetWeaponTypeLid(_ref.type));
        }

        public string GetUpgradeScreenName()
        {
            return Strings.GetString("LID_UPGRADE_WEAPON");
        }

        public string GetPowerName()
        {
            return Strings.GetString("LID_WEAPON_POWER");
        }

        public string GetTierName()
        {
            // Weapons have no tier label, so an empty string is shown.
            return string.Empty;
        }

        public string GetUpgradeScreenTitle()
        {
            return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
        }

        public void SetupUpgradeIcon(UpgradesIcon icon)
        {
        }

        public void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, System.Action finishBuyProcedure)
        {
            // The purchase is always forwarded; the message below is an extra step for some
            // purchases.
            Env.play.BuyWeaponUpgrade(item, currency, price, withConversion, finishBuyProcedure);
            // The upgrade-bought message is sent only when the store item has no timer
            // (Get_timer() <= 0) or is paid in the hc currency; other purchases send nothing here.
            if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
            {
                // The message carries the WeaponUpgradeRef found under the store item's item id.
                GameMessenger.Get<MessageWeaponUpgradeBought>().Send(Env.play.reference.Get<WeaponUpgradeRef>(item.Get_item_id()));
            }
        }

        public string GetUpgradeIconPath()
        {
            return icon_upgrades;
        }

        public string GetUpgradeParameterShortName(string parameterId)
        {
            // Strips the prefix wherever it occurs: "weapon_parameter_damage" becomes "damage".
            return parameterId.Replace("weapon_parameter_", string.Empty);
        }

        public bool IsBottomBoardSection()
        {
            return false;
        }

        #endregion

        #region Interface IParameterInfoProvider

        public float GetValue(string parameterId)
        {
            // Base stat from the reference plus the merged upgrade for this id; see
            // GetValueFromInitial for the arithmetic.
            return GetValueForWeapon(parameterId, _ref, GetUpgrades(parameterId));
        }

        public string GetLocalizedName(string parameterId)
        {
            return Strings.GetString(Env.play.reference.Get<WeaponParameterRef>(parameterId).lid);
        }

        public string GetTitleLocalizedName(string parameterId)
        {
            // Titles use the same text as the parameter's localized name.
            return ((IParameterInfoProvider)this).GetLocalizedName(parameterId);
        }

        public string GetParameterType(string parameterId)
        {
            return parameterId;
        }

        public bool HasValue(string paramId)
        {
            // Every parameter is reported as having a value, so callers never skip one.
            return true;
        }
        #endregion

        public bool IsInfinityParameter(string parameterId)
        {
            // Only clip_size can be the infinity case, and only when its computed value, upgrades
            // included, is exactly 0.
            return WeaponParameter.fromString(parameterId) == WeaponParameter.Type.clip_size && ((IParameterInfoProvider)this).GetValue(parameterId) == 0f;
        }

        public WeaponUpgradeRef GetUpgrades(string parameterId)
        {
            // A new merged ref is built on every call; the whole list is passed in whatever each
            // upgrade's parameter_id, so any per-id selection happens in WeaponUpgradeRef.Add.
            return MergeUpgrades(_upgrades, parameterId);
        }

        public void AddUpgrade(WeaponUpgradeRef upRef)
        {
            _upgrades.Add(upRef);
        }

        public int GetUpgradesCount()
        {
            return _upgrades.Count;
        }

        public int GetUpgradesCount(string parameterId)
        {
            // Unlike GetUpgradesCount(), counts only upgrades whose parameter_id matches.
            return _upgrades.Where(u => u.parameter_id == parameterId).Count();
        }

        public void RemoveUpgrades()
        {
            _upgrades.Clear();
        }

        /// <summary>
        /// Example: initial 10 with an upgrade ref for the same id and parameter_value 5 gives 15;
        /// if the ids differ, 10 comes back unchanged.
        /// </summary>
        public static float GetValueFromInitial(string parameterId, float initialValue, WeaponUpgradeRef upgradeRef)
        {
            var value = initialValue;
            if (upgradeRef.parameter_id == parameterId)
            {
                value += upgradeRef.parameter_value;
            }

            return value;
        }

        /// <summary>
        /// Scans every PlayerWeaponRef of the given type and keeps the largest fully upgraded
        /// value. Because the maximum starts at 0, a type with no weapons or only negative values
        /// yields 0.
        /// </summary>
        public static float GetMaxValueForType(string parameterId, WeaponType type)
        {
            var maxValue = 0f;
            List<PlayerWeaponRef> weapons = Env.play.reference.GetAll<PlayerWeaponRef>().FindAll(w => w.type.Equals(type));
            foreach (var weapon in weapons)
            {
                var maxValueForWeapon = GetMaxValueForWeapon(parameterId, weapon);
                if (maxValueForWeapon > maxValue)
                {
                    maxValue = maxValueForWeapon;
                }
            }
            return maxValue;
        }

        public static float GetMaxValueForWeapon(string parameterId, PlayerWeaponRef weapon)
        {
            // The full upgrade comes from the weapon ref's own GetSumUpgradeForParameterId, not
            // from this instance's owned list.
            var upgradeAll = weapon.GetSumUpgradeForParameterId(parameterId);
            return GetValueForWeapon(parameterId, weapon, upgradeAll);
        }

        static float GetInitialValue(PlayerWeaponRef playerWeaponRef, string parameterId)
        {
            float value = 0f;
            // Maps each parameter type to its field on the reference. An unmapped type triggers
            // Assertion.Fail, and if execution continues it yields 0.
            switch (WeaponParameter.fromString(parameterId))
            {
                case WeaponParameter.Type.damage:
                    value = playerWeaponRef.damage_value;
                    break;
                case WeaponParameter.Type.fire_rate:
                    value = playerWeaponRef.fire_rate;
                    break;
                case WeaponParameter.Type.reload_time:
                    value = playerWeaponRef.reload_time;
                    break;
                case WeaponParameter.Type.clip_size:
                    value = playerWeaponRef.clip_size;
                    break;
                case WeaponParameter.Type.crit_chance:
                    value = playerWeaponRef.crit_chance;
                    break;
                case WeaponParameter.Type.crit_damage:
                    // The crit_damage parameter reads the crit_damage_multiplier field.
                    value = playerWeaponRef.crit_damage_multiplier;
                    break;
                case WeaponParameter.Type.overheat_time:
                    value = playerWeaponRef.overheat_time;
                    break;
                case WeaponParameter.Type.damage_per_charge:
                    value = playerWeaponRef.damage_per_charge;
                    break;
                case WeaponParameter.Type.charges_per_second:
                    value = playerWeaponRef.charges_per_second;
                    break;
                case WeaponParameter.Type.max_charges:
                    value = playerWeaponRef.max_charges;
                    break;
                default:
                    Assertion.Fail("Cannot get parameter {0} from passed ref {1}", parameterId, playerWeaponRef.id);
                    break;
            }
            return value;
        }

        static float GetValueForWeapon(string parameterId, PlayerWeaponRef playerWeaponRef, WeaponUpgradeRef upgradeRef)
        {
            float value = GetInitialValue(playerWeaponRef, parameterId);
            // Both instance and static paths meet here, so base plus upgrade is computed the same
            // way everywhere.
            return GetValueFromInitial(parameterId, value, upgradeRef);
        }

        static WeaponUpgradeRef MergeUpgrades(List<WeaponUpgradeRef> upgrades, string parameterId)
        {
            WeaponUpgradeRef result = new WeaponUpgradeRef();
            // Tagging the result with the requested id is what lets GetValueFromInitial's id check
            // pass, as long as Add leaves parameter_id alone.
            result.parameter_id = parameterId;
            foreach (var upgrade in upgrades)
            {
                result.Add(upgrade);
            }

            return result;
        }

        float GetValue(WeaponParameter.Type stat)
        {
            // Converts the enum to its string id and goes through the same upgrade-aware path as
            // the public GetValue.
            return ((IParameterInfoProvider)this).GetValue(WeaponParameter.id(stat));
        }

        float GetInitialValue(string parameterId)
        {
            return GetInitialValue(_ref, parameterId);
        }

        #region Weapon data

        /// <summary>
        /// Most properties below return the reference field directly. Only overheat_time,
        /// fire_rate, damage_value, reload_time, crit_chance, crit_damage_multiplier,
        /// damage_per_charge, charges_per_second, clip_size and max_charges go through GetValue and
        /// so include owned upgrades.
        /// </summary>
        public string id { get { return _ref.id; } }
        public string lid { get { return _ref.lid; } }
        public string prefab_third_view { get { return _ref.prefab_third_view; } }
        public string prefab_silencer { get { return _ref.prefab_silencer; } }
        public string prefab_slider { get { return _ref.prefab_slider; } }
        public string icon_upgrades { get { return _ref.icon_upgrades; } }
        public string icon_hud { get { return _ref.icon_hud; } }
        public string hud_scope { get { return _ref.hud_scope; } }
        public string shoot_sound_id { get { return _ref.shoot_sound_id; } }
        public string silenced_shoot_sound_id { get { return "some empty string.added to avoid exception in PlayerWeaponwhen reverting 'silecencer removed' commits to keepbundles unchanged in 1.0.1 -> 1.1.0"; } }
        public string reload_sound_id { get { return _ref.reload_sound_id; } }
        public WeaponType type { get { return _ref.type; } }
        public FireType fire_type { get { return _ref.fire_type; } }
        public bool is_stun { get { return _ref.is_stun; } }
        public int bullets_per_shot { get { return _ref.bullets_per_shot; } }
        public float damage_delta { get { return _ref.damage_delta; } }
        public float zooming_fov { get { return _ref.zooming_fov; } }
        public float zooming_fov_max { get { return _ref.zooming_fov_max; } }
        public float fake_zooming_fov_min_multiplier { get { return _ref.fake_zooming_fov_min_multiplier; } }
        public float fake_zooming_fov_max_multiplier { get { return _ref.fake_zooming_fov_max_multiplier; } }
        public float bullet_speed { get { return _ref.bullet_speed; } }
        public float timeBeforeReloadOnScope { get { return _ref.timeBeforeReloadOnScope; } }
        /// <summary>
        /// Upgrade-aware, unlike the cooling_time next to it.
        /// </summary>
        public float overheat_time { get { return GetValue(WeaponParameter.Type.overheat_time); } }
        public float cooling_time { get { return _ref.cooling_time; } }
        public float rotate_speed_in_shooting { get { return _ref.rotate_speed_in_shooting; } }
        public float delay_before_start_shooting { get { return _ref.delay_before_start_shooting; } }
        public float delay_after_stop_shooting { get { return _ref.delay_after_stop_shooting; } }
        public string explosion_sound_id { get { return _ref.explosion_sound_id; } }
        public float explosion_radius { get { return _ref.explosion_radius; } }
        public string throwing_object_path { get { return _ref.throwing_object_path; } }
        public float throwing_object_lifetime { get { return _ref.throwing_object_lifetime; } }
        public float throw_strength { get { return _ref.throw_strength; } }
        public float crit_cooldown { get { return _ref.crit_cooldown; } }
        public float headshot_damage_multiplier { get { return _ref.headshot_damage_multiplier; } }
        public float crosshair_wander { get { return _ref.crosshair_wander; } }
        public bool have_scope { get { return _ref.have_scope; } }
        public CountableItem.Type consumableType { get { return _ref.consumableType; } }
        public float damage_multiplier_uncharged { get { return _ref.damage_multiplier_uncharged; } }
        public float damage_multiplier_per_charge { get { return _ref.damage_multiplier_per_charge; } }
        public int bullets_in_burst { get { return _ref.bullets_in_burst; } }
        public bool silenced { get { return _ref.silenced; } }
        public float human_multiplier { get { return _ref.human_multiplier; } }
        public float turrets_multiplier { get { return _ref.turrets_multiplier; } }
        public float explosives_multiplier { get { return _ref.explosives_multiplier; } }
        public float fire_rate { get { return GetValue(WeaponParameter.Type.fire_rate); } }
        public float damage_value { get { return GetValue(WeaponParameter.Type.damage); } }
        public float reload_time { get { return GetValue(WeaponParameter.Type.reload_time); } }
        public float crit_chance { get { return GetValue(WeaponParameter.Type.crit_chance); } }
        public float crit_damage_multiplier { get { return GetValue(WeaponParameter.Type.crit_damage); } }
        public float damage_per_charge { get { return GetValue(WeaponParameter.Type.damage_per_charge); } }
        public float charges_per_second { get { return GetValue(WeaponParameter.Type.charges_per_second); } }
        public float chargingRadius { get { return _ref.chargingRadius; } }
        /// <summary>
        /// The float result is truncated, so a computed 12.7 becomes 12; the same applies to
        /// max_charges.
        /// </summary>
        public int clip_size { get { return (int)GetValue(WeaponParameter.Type.clip_size); } }
        public int max_charges { get { return (int)GetValue(WeaponParameter.Type.max_charges); } }
        /// <summary>
        /// Hip and zoom accuracy come from the provider built in the constructor.
        /// </summary>
        public AccuracyDataSet accuracy_data_set_hip { get { return _accuracyDataProvider.hip; } }
        public AccuracyDataSet accuracy_data_set_zoom { get { return _accuracyDataProvider.zoom; } }
        #endregion
    }
}
