/*
 * Converts weapon parameter types to and from string ids made of a fixed prefix and the enum name.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public static class WeaponParameter
    {
        public const string IdPrefix = "weapon_parameter_";

        public enum Type
        {
            damage, fire_rate, clip_size,
            reload_time, crit_chance, crit_damage,
            overheat_time, damage_per_charge,
            charges_per_second, max_charges
        }

        /// <summary>
        /// For example, Type.damage gives "weapon_parameter_damage".
        /// </summary>
        public static string id(Type type) { return IdPrefix + type.ToString(); }

        public static Type fromString(string str)
        {
            // Every occurrence of the prefix is removed before a case-sensitive parse; an unknown
            // name throws.
            return (Type)Enum.Parse(typeof(Type), str.Replace(IdPrefix, string.Empty));
        }
    }
}
