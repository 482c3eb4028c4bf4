/*
 * Instantiates a reward plate prefab into the next free slot of a position list, advances the
 * caller's counter, and sets the amount label.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
  public class RewardPlate : MonoBehaviour {
    public LabelLocalization rewardAmountLabel;

    public static GameObject CreatePlate (ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, int amount) {
      GameObject plateObj = LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);
      plateObj.GetComponent<RewardPlate>().rewardAmountLabel.nonLocalizedText = amount.ToString();
      return plateObj;
    }

    public static GameObject LoadPlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID) {
      // The counter must be below the slot count. With three slots, plates go to indices 0, 1 and
      // 2, and the counter ends at 3.
      Assertion.Check(rewardPlates < rewardPlatesPositions.Count);
      GameObject plateObj = Utils.LoadAndInstantiate(prefabID);
      Utils.PlaceUnder(plateObj, rewardPlatesPositions[rewardPlates]);
      rewardPlates++;
      return plateObj;
    }
  }
}
