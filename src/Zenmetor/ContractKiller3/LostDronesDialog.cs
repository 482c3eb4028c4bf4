/*
 * Shows a modal dialog with the reward for lost drones. Closing it redeems that rebate and clears
 * a static flag that tells other code whether the dialog is up.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class LostDronesDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/LostDronesDialog";

        public LabelLocalization RewardCountText;

        public static bool IsShowing = false;

        public static LostDronesDialog Create(int dronesCount, int tcReward) {
            LostDronesDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as LostDronesDialog;

            // IsShowing is static and shared by every instance, so closing any one of them sets it
            // back to false.
            IsShowing = true;

            dialog.RewardCountText.nonLocalizedText = tcReward.ToString();

            dialog.Init();

            return dialog;
        }

        public void OnClosePressed() {
            Env.play.ConsumeLostDronesRebate();

            IsShowing = false;
            Destroy();
        }

    } // class LostDronesDialog
} // namespace Zenmetor.ContractKiller3
