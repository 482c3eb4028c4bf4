/*
 * Reward entry with currency, experience and VP amounts, store item ids and a dialog prefab path.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class RewardRef : EntityRef
	{
		public int hc;
		public int sc;
		public int tc;
		public int xp;
		public int vp;
		public List<string> store_item_ids = new List<string>();
		public string reward_dialog_prefab_path;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			// Each store item id must resolve to a StoreItemRef that is not a MysteryBoxRef.
			store_item_ids.ForEach(i =>
			{
				var item = reference.Find<StoreItemRef>(i);
				Assertion.Check(item != null && !(item is MysteryBoxRef), "Wrong storeitem: {0} in {1}",i, id);
			});
		}
	}
}
