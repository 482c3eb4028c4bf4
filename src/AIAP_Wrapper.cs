/*
 * Wraps the in-app purchase plugin and marketplace behind a singleton that stays null until Init
 * runs. Store queries are built from the product ids of every IAPRef in the reference data. Ids
 * containing "sub" are treated as subscriptions, both when filtering queries and when choosing the
 * purchase type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AInAppPurchase;

public class AIAP_Wrapper {
    private static AIAP_Wrapper _instance;

    public AIAP_Wrapper() { }
        
    public static AIAP_Wrapper Instance {
        get { return _instance; }
    }

    public static void Init() {
        if (_instance == null) {
            ADebug.Log("DDD: AIAP init");
            AInAppPurchase.Init();
            _instance = new AIAP_Wrapper();
        }
    }
    #region Helpers
    public bool IsSupported(StoreCapability arg) {
        return Marketplace.IsSupported(arg);
    }

    #region Wrappers
    public void LauchGetMoreGames() {
        if (_instance.IsSupported(StoreCapability.CanLaunchLinkToOtherGames))
            Marketplace.LaunchGetMoreGames();
    }

    public void QueryOwnedItems() {
        AInAppPurchase.QueryOwnedItems();
    }

    public void QueryStoreItems() {
        // Makes sure that GWH subscriptions are withing recommended groups
        List<string> inAppNamesList = Env.play.reference.GetAll<IAPRef>().Select(iap => iap.product_id).ToList();
        List<string> inAppNamesListFinal = new List<string>();
        // Ids containing "sub" are kept only if GWH_Wrapper recommends them and the build is a
        // Google build; all other ids pass unchanged. For example, ids "coins" and "vip_sub" with
        // "vip_sub" not recommended leave only "coins".
        for (int x = 0; x < inAppNamesList.Count; x++) {
            if (inAppNamesList[x].Contains("sub")) {
                if (GWH_Wrapper.Instance.IsRecommended(inAppNamesList[x]))
                    if (AJavaTools.Properties.IsBuildGoogle())
                        inAppNamesListFinal.Add(inAppNamesList[x]);
            }
            else inAppNamesListFinal.Add(inAppNamesList[x]);
        }

        UnityEngine.Debug.Log("DDD: items " + inAppNamesListFinal.Count);

        AInAppPurchase.QueryStoreItems(inAppNamesListFinal);
    }

    public void RequestPurchase(string sku) {
        // The "sub" substring can appear anywhere in the sku; any other sku is requested as a
        // one-time purchase.
        if (sku.Contains("sub")) {
            AInAppPurchase.RequestPurchase(sku, ItemType.STANDARD_SUBSCRIPTION, null);
        } else {
            AInAppPurchase.RequestPurchase(sku, ItemType.STANDARD_IN_APP_PURCHASE, null);
        }
    }

    public void LaunchRateGame() {
        if (Marketplace.IsSupported(StoreCapability.CanLaunchRateTheGame))
            Marketplace.LaunchRateTheGame();
        else
            ADebug.Log("JCZ --> Rate Game not supported");
    }

    public string ShortenedSubName(string sku) {
        List<IAPRef> factoryList = Env.play.reference.GetAll<IAPRef>().ToList();
        foreach (IAPRef current in factoryList) {
            // Returns the first reference id that is a substring of sku and contains "sub", so a
            // longer store sku maps back to its short id. Returns an empty string when nothing
            // matches.
            if (sku.Contains(current.product_id) && current.product_id.Contains("sub")) {
                return current.product_id;
            }
        }

        return string.Empty;
    }

    #endregion
    #endregion
}
