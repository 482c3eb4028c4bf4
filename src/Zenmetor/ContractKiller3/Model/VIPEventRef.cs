/*
 * Reference data for a timed VIP event: start date, duration in hours, unlocking mission, autorun
 * flag, priority and reward ids. Each Get_ accessor returns the override stored under that field's
 * name through GetOverrideOrDefault and falls back to the decoded value. CacheReference resolves
 * reward_ids into VIPEventRewardRef objects after the base caching.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class VIPEventRef : EntityRef, ILocRef, IOverridableRef
    {
        public DateTime begin_date_utc;
        public int duration_hours;
        public string available_after_mission;
        public bool autorun;
        public int priority;
        [TypesafeJSON(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE, typeof(VIPEventRewardRef))]
        public List<string> reward_ids;
        /// <summary>
        /// Starts empty and is replaced in CacheReference, so it stays empty if that never runs.
        /// </summary>
        public List<VIPEventRewardRef> rewards = new List<VIPEventRewardRef>();

        public string lid { get; set; }

        #region IOverridable getters

        /// <summary>
        /// Override keys are the field names written as strings, so renaming a field also requires
        /// changing its key here.
        /// </summary>
        public string Get_lid()
        {
            return GetOverrideOrDefault("lid", lid);
        }

        public DateTime Get_begin_date_utc()
        {
            return GetOverrideOrDefault("begin_date_utc", begin_date_utc);
        }

        public int Get_duration_hours()
        {
            return GetOverrideOrDefault("duration_hours", duration_hours);
        }

        public string Get_available_after_mission()
        {
            return GetOverrideOrDefault("available_after_mission", available_after_mission);
        }

        public bool Get_autorun()
        {
            return GetOverrideOrDefault("autorun", autorun);
        }

        public int Get_priority()
        {
            return GetOverrideOrDefault("priority", priority);
        }

        #endregion

        public void Refresh()
        {
            //nothing now
        }


        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // OrderBy is a stable sort, so rewards with equal hc keep their order from reward_ids;
            // a null reward_ids makes Select throw.
            rewards = reward_ids.Select(id => iReference.Get<VIPEventRewardRef>(id)).OrderBy(v => v.hc).ToList();
        }
    }
}
