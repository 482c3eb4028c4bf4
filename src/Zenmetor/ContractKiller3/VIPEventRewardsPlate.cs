/*
 * VIP reward row: after the base sets the currency, obtained state and badge, it fills its reward
 * list from the item ids with the assigned prefab and the grand flag off.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventRewardsPlate : VIPEventRewardPlate
    {
        public EventRewards VIPEventRewards;
        public GameObject PlatePrefab;

        public void Init(IList<string> itemIds, bool obtained, string badgeLid, int hc,
                         UIScrollView scrollView)
        {
            Init(obtained, badgeLid, hc, scrollView);
            VIPEventRewards.Init(itemIds, false, PlatePrefab);
        }
    }
}
