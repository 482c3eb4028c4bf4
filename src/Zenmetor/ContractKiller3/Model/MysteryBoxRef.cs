/*
 * Store item holding weighted store items that Refresh reparses from the overridable converted
 * list and then validates.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model {
  public class MysteryBoxRef : StoreItemRef, IAlwaysAddableRef {
    public string convertedList;
    public List<MysteryBoxItem> items = new List<MysteryBoxItem>();

    public override void Refresh() {
      base.Refresh();
      // Each item reads as "storeItemId-…,weight-…" pairs; the list is rebuilt on every Refresh.
      items = RefUtils.ReadAll<MysteryBoxItem>(Get_convertedList());
      items.ForEach(i => Assertion.Check(reference.Get<StoreItemRef>(i.storeItemId) != null));
      // At least one item's granted entity must be countable, a currency, a shield or armor; an
      // empty list fails this check.
      var olol = items.Exists(i => {
        var storeItemRef = reference.Get<StoreItemRef>(i.storeItemId);
        var entityRef = reference.Find<EntityRef>(storeItemRef.Get_item_id());
        return entityRef is ICountableRef || entityRef is CurrencyRef || entityRef is ShieldRef || entityRef is ArmorRef;
      });
      Assertion.Check(olol, "There should be Countable, Currency or Shield in every mystery box! (id: {0})", id);
    }

    public string Get_convertedList() {
      return GetOverrideOrDefault("convertedList", convertedList);
    }

    public class MysteryBoxItem {
      public string storeItemId;
      public float weight;
    }
  }
}
