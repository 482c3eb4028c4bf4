/*
 * Holds XML-serializable upgrade levels per weapon stat. UpgradeData starts with one
 * UpgradeParameterData each for damage, fire rate, clip size and reload time. Each of those stores
 * one float per bought level, adds levels at a fixed IMPROVEMENT up to MAX_UPGRADE, removes them
 * from the end, and totals them as a multiplier starting at 1.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    [XmlTypeAttribute("UpgradeData")]
    public class UpgradeData
    {
        public UpgradeParameterData[] Upgrades = new UpgradeParameterData[]
        {
            new UpgradeParameterData(WeaponParameter.Type.damage),
            new UpgradeParameterData(WeaponParameter.Type.fire_rate),
            new UpgradeParameterData(WeaponParameter.Type.clip_size),
            new UpgradeParameterData(WeaponParameter.Type.reload_time),
        };

        /// <summary>
        /// Linear search returning the first entry for the stat, or null when the array has none,
        /// e.g. crit_chance with the default array.
        /// </summary>
        public UpgradeParameterData GetUpgrades(WeaponParameter.Type stat)
        {
            foreach (var u in Upgrades)
            {
                if (u.param == stat)
                {
                    return u;
                }
            }
            return null;
        }
    }

    [XmlTypeAttribute("UpgradeParameterData")]
    public class UpgradeParameterData
    {
        [XmlIgnore]
        public const int MAX_UPGRADE = 10;

        [XmlIgnore]
        public const float IMPROVEMENT = 0.1f;

        public WeaponParameter.Type param = WeaponParameter.Type.damage;

        /// <summary>
        /// The argument only reserves capacity; the list starts empty, at level 0.
        /// </summary>
        public List<float> upgrades = new List<float>(UpgradeParameterData.MAX_UPGRADE);

        /// <summary>
        /// The parameterless constructor is what XmlSerializer needs to create instances.
        /// </summary>
        public UpgradeParameterData() { }

        public UpgradeParameterData(WeaponParameter.Type parameter)
        {
            param = parameter;
        }

        public WeaponParameter.Type GetParameterType()
        {
            return param;
        }

        public int GetUpgradeLevel()
        {
            // The level is simply the number of stored increments.
            return upgrades.Count;
        }

        public float GetTotalUpgrade()
        {
            // Starts at 1 so the result can be used as a multiplier: three levels of 0.1 give 1 +
            // 0.3 = 1.3.
            float result = 1f;
            foreach (var up in upgrades)
            {
                result += up;
            }
            return result;
        }

        public void AddUpgradeLevel()
        {
            if (GetUpgradeLevel() < MAX_UPGRADE)
            {
                // At MAX_UPGRADE levels further calls do nothing.
                upgrades.Add(IMPROVEMENT);
            }
        }

        public void RemoveUpgradeLevel()
        {
            if (GetUpgradeLevel() > 0)
            {
                // Removes the most recent level; at level 0 the call does nothing.
                upgrades.RemoveAt(GetUpgradeLevel() - 1);
            }
        }

        public string GetLevelString()
        {
            // Shown one-based: zero upgrades display as level 1 of 11, full upgrades as 11 of 11.
            return Strings.GetStringFormat("LID_LEVEL_MIN_MAX", GetUpgradeLevel() + 1, MAX_UPGRADE + 1);
        }
    }
}
