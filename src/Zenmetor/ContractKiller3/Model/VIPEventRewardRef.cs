/*
 * Reward tier for a VIP event with an hc goal, a level, progress, an exclusivity flag and badge
 * and level localization ids.
 */
#region

using Zenmetor.JSON;

#endregion

namespace Zenmetor.ContractKiller3.Model
{
    [JSONObjectType(ReferenceDB.TYPE_TABLE_KEY, ReferenceDB.TYPE_TABLE_VALUE)]
    public class VIPEventRewardRef : RewardRef
    {
        public int hc_goal;
        public int level;
        public float progress;
        public bool exclusive;
        public string lid_badge;
        public string lid_level;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // Runs after the base caching and asserts that sc, hc, tc, xp and vp are all zero, so
            // these rewards may only grant store items.
            Assertion.Check(sc == 0 && hc == 0 && tc == 0 && xp == 0 && vp == 0, "Only store_items allowed in VIPEventRewardRef: " + id);
        }
    }
}
