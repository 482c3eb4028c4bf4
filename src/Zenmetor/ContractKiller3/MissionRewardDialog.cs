/*
 * Shows a modal reward dialog filled with store item plates and runs a callback when the player
 * claims. The two Create overloads differ only in where the prefab path and the item ids come
 * from. Both fill the Reward panel before Init registers the dialog.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MissionRewardDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/MissionRewardDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

        public EventRewards Reward;

        private Action _onClaimTapped;

        public static MissionRewardDialog Create(RewardRef rewardRef, Action onClaimTapped) {
            // A null or empty reward_dialog_prefab_path falls back to the default prefab. The
            // as-cast below yields null if the chosen prefab's content is not a
            // MissionRewardDialog.
            string prefab = string.IsNullOrEmpty(rewardRef.reward_dialog_prefab_path) ? RESOURCE_PATH : rewardRef.reward_dialog_prefab_path;
            MissionRewardDialog dialog = ModalDialog.CreateFrom(prefab) as MissionRewardDialog;

            dialog.Reward.Init(rewardRef.store_item_ids, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            dialog._onClaimTapped = onClaimTapped;

            dialog.Init();

            return dialog;
        }

        public static MissionRewardDialog Create(List<string> rewardsStoresIds, Action onClaimTapped) {
            MissionRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as MissionRewardDialog;

            dialog.Reward.Init(rewardsStoresIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            dialog._onClaimTapped = onClaimTapped;

            dialog.Init();

            return dialog;
        }

        public void OnClaimTapped() {
            // The callback runs before Destroy, while the dialog is still registered.
            LangUtils.InvokeEvent(_onClaimTapped);
            Destroy();
        }
    }
}
