
/*
 * In-app purchase entry whose Get_ methods ask GetOverrideOrDefault for the value stored under the
 * field's name, falling back to the loaded field. Callers read through these methods, not the raw
 * fields, to see overrides. Refresh checks that the effective store item id leads to a store item
 * that is not a mystery box.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class IAPRef : EntityRef, IOverridableRef {
    public string iap_reference_name;
    public string product_id;
    public string store_item_id;
    public float default_price;
    public float sale_ratio;
    public float bonus_percent;
    public string most_popular_text_lid;
    public bool hidden_if_donator;

    public string Get_iap_reference_name() {
      return GetOverrideOrDefault("iap_reference_name", iap_reference_name);
    }

    public string Get_product_id() {
      return GetOverrideOrDefault("product_id", product_id);
    }
    public string Get_store_item_id() {
      return GetOverrideOrDefault("store_item_id", store_item_id);
    }

    public float Get_default_price() {
      return GetOverrideOrDefault("default_price", default_price);
    }

    public float Get_sale_ratio() {
      return GetOverrideOrDefault("sale_ratio", sale_ratio);
    }

    public float Get_bonus_percent() {
      return GetOverrideOrDefault("bonus_percent", bonus_percent);
    }

    public string Get_most_popular_text_lid() {
      return GetOverrideOrDefault("most_popular_text_lid", most_popular_text_lid);
    }

    public bool Get_hidden_if_donator() {
      return GetOverrideOrDefault("hidden_if_donator", hidden_if_donator);
    }

    /// <summary>
    /// Uses Get_store_item_id, so the checks apply to the overridden id when there is one. The
    /// assertions run in order: a non-empty id, then an existing StoreItemRef, then not a
    /// MysteryBoxRef.
    /// </summary>
    public void Refresh() {
      var storeItemId = Get_store_item_id();
      Assertion.Check(!string.IsNullOrEmpty(storeItemId), "Iap \"" + id + "\" has no storeItemId!");
      var storeItemRef = reference.Get<StoreItemRef>(storeItemId);
      Assertion.Check(storeItemRef != null, "Can't find store item for iap:(" + id + ") and storeItemId:(" + storeItemId + ")");
      Assertion.Check(!(storeItemRef is MysteryBoxRef), "Can't give MysteryBox for IAP. (" + id + ") and storeItemId:(" + storeItemId + ")");
    }
  }
}
