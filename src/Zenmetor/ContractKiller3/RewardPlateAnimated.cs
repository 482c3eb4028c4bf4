/*
 * Reward plates that stagger their animations by slot and then animate either a counted number or
 * text into the label. Both public CreatePlate overloads go through the private one, which loads
 * the plate and reports the delay it applied.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3 {
  public class RewardPlateAnimated : RewardPlate {
    public float AnimationDelayPerReward;

    public static new GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, int amount) {
      float delay;
      RewardPlateAnimated plate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
      UIAnimationPresets.SetCountAndAnimate(plate.rewardAmountLabel, amount, delay, f => f.ToString("n0"));

      return plate.gameObject;
    }

    public static GameObject CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, string text) {
      float delay;
      RewardPlateAnimated plate = CreatePlate(ref rewardPlates, rewardPlatesPositions, prefabID, out delay);
      UIAnimationPresets.SetTextAndAnimate(plate.rewardAmountLabel, text, 0.5f, delay, 0.5f);

      return plate.gameObject;
    }

    private static RewardPlateAnimated CreatePlate(ref int rewardPlates, List<Transform> rewardPlatesPositions, string prefabID, out float delay) {
      GameObject plateObj = LoadPlate(ref rewardPlates, rewardPlatesPositions, prefabID);
      RewardPlateAnimated plate = plateObj.GetComponent<RewardPlateAnimated>();

      UIAnimation.UIAnimation[] anmations = plate.GetComponentsInChildren<UIAnimation.UIAnimation>();
      delay = 0;
      foreach (UIAnimation.UIAnimation anim in anmations) {
        // LoadPlate has already incremented the counter, so minus one is this plate's slot index.
        // For the third plate with 0.1 per reward, each animation's own delay grows by 0.2. The
        // delay reported back is the last animation's.
        delay = anim.delayAfterStart + (rewardPlates - 1) * plate.AnimationDelayPerReward;
        anim.delayAfterStart = delay;
      }

      return plate;
    }
  }
}
