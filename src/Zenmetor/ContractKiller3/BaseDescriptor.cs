/*
 * Describes a player base built from a room set, a unit set looked up by id, and a list of applied
 * upgrades, and presents it through the upgradable-parameter provider contract. Each numeric
 * parameter is computed on demand by GetValue from the reference data, the current upgrade tier
 * and the ids of the applied upgrades, so adding an upgrade changes every later reading. Buy hands
 * the purchase to the play environment; its completion callback may apply the upgrade and show the
 * completion dialog, then always calls the caller's finish action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class BaseDescriptor : IUpgradableParameterInfoProvider
    {
        string _roomSetId;
        BaseUnitSetRef _unitSetRef;
        List<BaseUpgradeRef> _upgrades;
        int _level;

        /// <summary>
        /// Takes the player's current level from the play rules; that level only feeds the health
        /// bonus in GetValue.
        /// </summary>
        public BaseDescriptor(string roomSetId, string unitSetId, List<BaseUpgradeRef> upgrades)
            : this(roomSetId, unitSetId, upgrades, Env.play.rules.GetPlayerLevel())
        {
        }

        public BaseDescriptor(string roomSetId, string unitSetId, List<BaseUpgradeRef> upgrades, int level)
        {
            _roomSetId = roomSetId;
            _unitSetRef = Reference.Get<BaseUnitSetRef>(unitSetId);
            // The list reference is stored as given, so AddUpgrade adds to the caller's list as
            // well.
            _upgrades = upgrades;
            _level = level;
        }

        /// <summary>
        /// Read from Env on every access rather than cached.
        /// </summary>
        static IReference Reference
        {
            get { return Env.play.reference; }
        }

        public string RoomSetId { get { return _roomSetId; } }
        /// <summary>
        /// Sum of the unit set's power and each applied upgrade's power; with no upgrades it is
        /// just the unit set's power.
        /// </summary>
        public int power { get { return _unitSetRef.power + _upgrades.Sum(u => u.power); } }
        public int ai_level { get { return (int)GetValue(BaseUpgradeRef.Type.ai_level); } }
        public int sentry_gun_level { get { return (int)GetValue(BaseUpgradeRef.Type.sentry_gun_level); } }
        public float player_health { get { return GetValue(BaseUpgradeRef.Type.player_health); } }
        public int supply_cap { get { return (int)GetValue(BaseUpgradeRef.Type.supply_cap); } }
        public int vault_cap { get { return (int)GetValue(BaseUpgradeRef.Type.vault_cap); } }
        public float tc_generation_per_hour { get { return GetValue(BaseUpgradeRef.Type.tc_generation_per_hour); } }

        /// <summary>
        /// An upgrade whose id is already in the list is ignored, so a duplicate never counts twice
        /// toward power or parameter values.
        /// </summary>
        public void AddUpgrade(BaseUpgradeRef upgrade)
        {
            if (!_upgrades.Any(u => u.id == upgrade.id))
            {
                _upgrades.Add(upgrade);
            }
        }

        /// <summary>
        /// Only economy-type upgrades produce the dialog; anything else, including null, returns
        /// early. Call it after AddUpgrade, because the previous value is rebuilt by subtracting
        /// the upgrade's delta from the current one: if a parameter now reads 150 and the upgrade
        /// added 50, the dialog shows 100 then 150.
        /// </summary>
        public void TryShowEndUpgradedScreen(BaseUpgradeRef upgrade)
        {
            if (upgrade == null || upgrade.parameter_type != BaseUpgradeRef.Type.economy)
            {
                return;
            }

            var parameters = new List<UpgradeCompletedWideDialog.UpgradedParameter>();
            foreach (var p in upgrade.upgradeParameters)
            {
                float current = GetValue(p.a_parameter_id);
                parameters.Add(new UpgradeCompletedWideDialog.UpgradedParameter
                {
                    p_name = GetLocalizedName(p.a_parameter_id),
                    p_val_last = Mathf.RoundToInt(current - p.a_parameter_value),
                    p_val_curr = Mathf.RoundToInt(current)
                });
            }

            // No dialog when the upgrade lists no parameters.
            if (parameters.Count > 0)
            {
                UpgradeCompletedWideDialog.Create(parameters);
            }
        }

        public static string GetUpgradeIconPath(int tier)
        {
            var info = GetInfo(tier);
            return info != null ? info.upgradeIconPath : null;
        }

        /// <summary>
        /// First info entry whose tier, cast to int, equals the given tier; null when none matches.
        /// </summary>
        static BaseInfoRef GetInfo(int tier)
        {
            return Reference.GetAll<BaseInfoRef>().Find(b => (int)b.tier == tier);
        }

        /// <summary>
        /// Rebuilt as a new list on every access.
        /// </summary>
        List<string> UpgradeIds
        {
            get { return _upgrades.Select(u => u.id).ToList(); }
        }

        /// <summary>
        /// The tier type is answered directly by UpgradeTier. Other types come from the reference
        /// base parameters for the current tier and upgrade ids, and player health also gets the
        /// level ref's health for _level, or nothing when there is no level ref.
        /// </summary>
        float GetValue(BaseUpgradeRef.Type type)
        {
            if (type == BaseUpgradeRef.Type.tier)
            {
                return UpgradeTier;
            }

            float value = RefUtils.GetInitBaseParameter(Reference, type, UpgradeTier, UpgradeIds);
            if (type == BaseUpgradeRef.Type.player_health)
            {
                var levelRef = PlayRules.GetPlayerLevelRef(Reference, _level);
                value += levelRef != null ? levelRef.level_health : 0;
            }
            return value;
        }

        #region Interface IUpgradableParameterInfoProvider

        public string Id
        {
            get { return _unitSetRef.id; }
        }

        public IUpgradableRef Ref
        {
            get { return _unitSetRef; }
        }

        /// <summary>
        /// Tier from the matching info entry, falling back to the computed upgrade tier when the
        /// reference has no entry for it.
        /// </summary>
        public float Tier
        {
            get
            {
                var info = GetInfo(UpgradeTier);
                return info != null ? info.tier : UpgradeTier;
            }
        }

        public int UpgradeTier
        {
            get { return RefUtils.GetInitBaseTier(Reference, UpgradeIds); }
        }

        public BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Base; }
        }

        /// <summary>
        /// Falls back to the generic base string when no info entry matches the tier.
        /// </summary>
        public string GetLocalizedName()
        {
            var info = GetInfo(UpgradeTier);
            return Strings.GetString(info != null ? info.lid : "LID_BASE");
        }

        public string GetCategoryName()
        {
            return Strings.GetString(_unitSetRef.lid_description);
        }

        public string GetPowerName()
        {
            return Strings.GetString("LID_BASE_POWER");
        }

        public string GetTierName()
        {
            return Strings.GetStringFormat("LID_BASE_TIER", UpgradeTier);
        }

        public string GetUpgradeScreenName()
        {
            return Strings.GetString("LID_UPGRADE_BASE");
        }

        public string GetUpgradeScreenTitle()
        {
            return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
        }

        public string GetUpgradeIconPath()
        {
            return GetUpgradeIconPath(UpgradeTier);
        }

        /// <summary>
        /// Removes every occurrence of the prefix text, so an id like base_parameter_x becomes x.
        /// </summary>
        public string GetUpgradeParameterShortName(string parameterId)
        {
            return parameterId.Replace("base_parameter_", string.Empty);
        }

        public void SetupUpgradeIcon(UpgradesIcon icon)
        {
        }

        /// <summary>
        /// In the completion callback the upgrade is applied at once only when the store item has
        /// no timer or was paid in the hc currency; otherwise nothing is added here. The finish
        /// action runs in both cases.
        /// </summary>
        public void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
        {
            Env.play.BuyBaseUpgrade(item, currency, price, withConversion, () =>
            {
                if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
                {
                    var upgrade = Reference.Get<BaseUpgradeRef>(item.Get_item_id());
                    AddUpgrade(upgrade);
                    TryShowEndUpgradedScreen(upgrade);
                }
                finishBuyProcedure.InvokeEvent();
            });
        }

        #endregion

        #region Interface IParameterInfoProvider

        public string GetLocalizedName(string parameterId)
        {
            return Strings.GetString(Reference.Get<BaseParameterRef>(parameterId).lid);
        }

        public string GetTitleLocalizedName(string parameterId)
        {
            return GetLocalizedName(parameterId);
        }

        public string GetParameterType(string parameterId)
        {
            return parameterId;
        }

        /// <summary>
        /// Parses the id into an upgrade type and reuses the typed overload.
        /// </summary>
        public float GetValue(string parameterId)
        {
            return GetValue(BaseUpgradeRef.typeFromString(parameterId));
        }

        /// <summary>
        /// Economy is the only type reported as having no value.
        /// </summary>
        public bool HasValue(string parameterId)
        {
            return BaseUpgradeRef.typeFromString(parameterId) != BaseUpgradeRef.Type.economy;
        }

        public bool IsInfinityParameter(string parameterId)
        {
            return false;
        }

        #endregion
    }
}
