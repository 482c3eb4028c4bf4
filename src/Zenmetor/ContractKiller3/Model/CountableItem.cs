/*
 * Names the countable item kinds and converts between them and their string ids, which are exactly
 * the enum member names.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public static class CountableItem
    {
        public enum Type
        {
            sc,
            hc,
            medkit,
            knife,
            frag_grenade,
            emp_grenade,
            tc,
            one_energy_recharger,
            full_energy_recharger,
            law_rocket,
            sticky_grenade,
            time
        }

        public static string id(Type itemType)
        {
            return itemType.ToString();
        }

        public static Type fromString(string str)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a member.
            return (Type)Enum.Parse(typeof (Type), str);
        }

        /// <summary>
        /// Does a linear scan over all kinds, so "medkit" gives true and "Medkit" gives false.
        /// </summary>
        public static bool IsCountable(string itemId)
        {
            foreach (Type type in Enum.GetValues(typeof(Type)))
            {
                if (id(type) == itemId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
