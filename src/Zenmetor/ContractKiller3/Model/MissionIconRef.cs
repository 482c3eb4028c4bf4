/*
 * Mission icon entry with a prefab path, priority, mission id list, and optional mission and
 * weapon type values kept both as text and as parsed enums.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class MissionIconRef : EntityRef
    {
        public string   prefab_path;
        public string   mission_type;
        public string   weapon_type;
        public List<string> mission_ids;
        public int      priority;

        public MissionType? mission_type_parsed { get; private set; }
        public WeaponType?  weapon_type_parsed  { get; private set; }

        /// <summary>
        /// Null or empty type text gives a null parsed value; any other text must be an exact enum
        /// name, such as "Assault" for WeaponType.Assault, or Enum.Parse throws.
        /// </summary>
        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            mission_type_parsed = string.IsNullOrEmpty(mission_type) ? (MissionType?)null : (MissionType)Enum.Parse(typeof(MissionType), mission_type);
            weapon_type_parsed  = string.IsNullOrEmpty(weapon_type) ? (WeaponType?)null : (WeaponType)Enum.Parse(typeof(WeaponType), weapon_type);
        }
    }
}
