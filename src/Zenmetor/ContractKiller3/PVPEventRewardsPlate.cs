/*
 * Place-range reward row with a list of items. After the base sets the place label, it fills the
 * rewards from the item ids with the grand flag off, using a prefab loaded from a fixed resource
 * path.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRewardsPlate : PVPEventPlaceRewardPlate
    {
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlate";

        public EventRewards PVPEventRewards;

        public void Init(List<string> itemIds, long placeFrom, long placeTo, UIScrollView scrollView)
        {
            Init(placeFrom, placeTo, scrollView);
            PVPEventRewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
        }
    }
}
