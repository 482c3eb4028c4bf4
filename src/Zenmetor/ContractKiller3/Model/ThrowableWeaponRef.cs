/*
 * Base reference for throwable weapons: a prefab path, sound ids, a description localization id
 * and an attack range, decoded via the ReferenceDB type table.
 */
#region

using Zenmetor.ContractKiller3.Game;
using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class ThrowableWeaponRef : WeaponRef
    {
        public string prefab_path;
        public string sound_id;
        public string throw_sound_id;
        public string fetch_sound_id;
        //DESCRIPTION POPUP
        public string lid_description;
        // ATTACK PARAMS
        public float range;
    }
}
