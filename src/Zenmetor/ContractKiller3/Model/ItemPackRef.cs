/*
 * Store item bundling other store items by id; caching asserts each listed id resolves to a
 * StoreItemRef, and an empty list passes.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model {
  public class ItemPackRef : StoreItemRef, IAlwaysAddableRef {
    public List<string> store_item_ids = new List<string>();

    public override void CacheReference(IReference iReference) {
      base.CacheReference(iReference);
      store_item_ids.ForEach(i => Assertion.Check(iReference.Get<StoreItemRef>(i) != null));
    }
  }
}
