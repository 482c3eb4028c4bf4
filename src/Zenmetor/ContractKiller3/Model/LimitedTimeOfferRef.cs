/*
 * Timed offer pointing at two item packs and an optional mission; caching looks up both packs and
 * asserts mission_id is either empty or names a MissionRef.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Model {
  public class LimitedTimeOfferRef : EntityRef {
		public string item_pack_1;
		public string item_pack_2;
		public int duration_hours;
		public int level;
		public string mission_id;

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);
      reference.Get<ItemPackRef>(item_pack_1);
      reference.Get<ItemPackRef>(item_pack_2);
	    Assertion.Check(string.IsNullOrEmpty(mission_id) || reference.Get<MissionRef>(mission_id) != null);
    }
  }
}
