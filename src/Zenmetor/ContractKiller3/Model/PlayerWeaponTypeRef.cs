/*
 * Reference entry that pairs a weapon type with a localization id, decoded through the ReferenceDB
 * type table.
 */
#region

using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class PlayerWeaponTypeRef : EntityRef, ILocRef
    {
        public WeaponType weapon_type;

        #region Implementation of ILocRef

        public string lid { get; set; }

        #endregion
    }
}
