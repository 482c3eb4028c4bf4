/*
 * Grenade reference variant that adds one extra sound id and inherits all other data from
 * GrenadeWeaponRef.
 */
#region

using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class StickyGrenadeWeaponRef : GrenadeWeaponRef
    {
        public string sticky_sound_id;
    }
}
