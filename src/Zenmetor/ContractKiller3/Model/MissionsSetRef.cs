/*
 * MissionTypeRef holds a replayable flag and a background name; MissionsSetRef gathers the
 * missions whose missions_set_id matches its id.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class MissionTypeRef : EntityRef
    {
        public bool replayable;
        public string bgName;
    }

    public class MissionsSetRef : EntityRef, IAlwaysAddableRef, IOverridableRef
    {
        public List<MissionRef> missions { get; private set; }

        /// <summary>
        /// Sort uses MissionRef.CompareTo, so the set's missions end up in mission_number order; a
        /// store item whose item id equals this set's id must exist.
        /// </summary>
        public void Refresh()
        {
            missions = reference
                .GetAll<MissionRef>()
                .Where(m => m.missions_set_id == id)
                .ToList();

            missions.Sort();

            Assertion.Check(reference.GetAll<StoreItemRef>().Exists(i => i.Get_item_id() == id), "Can't find store item for MissionSetRef:(" + id + ")");
        }
    }
}
