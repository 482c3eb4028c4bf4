/*
 * Throwable weapon reference that adds only an affected radius and is tagged for ReferenceDB
 * type-table decoding.
 */
#region

using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class LawRocketWeaponRef : ThrowableWeaponRef, IAlwaysAddableRef, ICountableRef
    {
        public float affected_radius;
    }
}
