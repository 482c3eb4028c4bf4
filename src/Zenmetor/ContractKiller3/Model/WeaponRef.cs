/*
 * Base reference data for weapons, decoded through the ReferenceDB type table: a stun flag, a
 * damage value with multipliers for humans, turrets and explosives, a power rating and a silenced
 * flag.
 */
#region

using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;
using UnityEngine;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class WeaponRef : EntityRef, IBaseDamageRef, IDamageRef, IPowerRef
    {
        #region Implementation of IDamageRef (use it in child classes)

        public bool is_stun { get; set; }

        public float damage_value { get; set; }
        public float human_multiplier { get; set; }
        public float turrets_multiplier { get; set; }
        public float explosives_multiplier { get; set; }

        #endregion

        #region Implementation of IPowerRef

        public int power { get; set; }

        #endregion

        #region Silencer

        /// <summary>
        /// A plain field, unlike the interface-backed properties above.
        /// </summary>
        public bool silenced;

        #endregion
    }
}
