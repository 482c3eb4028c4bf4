/*
 * Shows the rewards for a PVP event as a chain of modals. Each weapon craft part in the reward
 * gets its own CraftPartRewardDialog. After those comes one summary dialog with a message based on
 * rank or score. Only the first popup created receives the claim callback. The summary's claim
 * button flushes the pending network operations behind a wait modal, then closes the dialog and
 * runs its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRewardDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";

        public LabelLocalization Message;
        public EventRewards Rewards;

        private Action _onClaimTapped;

        public static void CreatePopupsForReward(PVPEventRewardRef rewardRef, long? rank = null, Action onClaimTapped = null)
        {
            var itemIds = rewardRef.store_item_ids.ToList();
            // Filters the reward's store items down to craft parts that are weapon parts. The
            // query runs lazily, once, in the loop below.
            var weaponParts =
                from id in itemIds
                select Env.play.reference.Get<StoreItemRef>(id) into s
                where s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart()
                select s;

            var first = true;
            // Example: with two weapon parts, the first part popup gets onClaimTapped, and the
            // second part popup and the summary get null. With no weapon parts, the summary gets
            // onClaimTapped.
            foreach (var weaponPart in weaponParts)
            {
                CraftPartRewardDialog.Create(weaponPart, first, first ? onClaimTapped : null);
                first = false;
            }

            // A supplied rank selects the rank message. Otherwise the reward's own score is shown.
            if (rank.HasValue)
            {
                CreateForRank(itemIds, rank.Value, first ? onClaimTapped : null);
            }
            else
            {
                CreateForScore(itemIds, rewardRef.score, first ? onClaimTapped : null);
            }
        }

        private static PVPEventRewardDialog CreateForRank(IList<string> itemIds, long rank, Action onClaimTapped)
        {
            var rankText = Strings.GetStringFormat("LID_EARNED_RANK_DIGIT", rank);
            return Create(itemIds, rankText, onClaimTapped);
        }

        private static PVPEventRewardDialog CreateForScore(IList<string> itemIds, long score, Action onClaimTapped)
        {
            var rankText = Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", score);
            return Create(itemIds, rankText, onClaimTapped);
        }

        private static PVPEventRewardDialog Create(IList<string> itemIds, string message, Action onClaimTapped)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRewardDialog;
            dialog.Message.nonLocalizedText = message;
            dialog._onClaimTapped = onClaimTapped;

            var platePrefab = Utils.Load(PLATE_RESOURCE_PATH) as GameObject;
            // The summary lists every store item in the reward, including the weapon parts that
            // already got their own popups.
            dialog.Rewards.Init(itemIds, false, platePrefab);
            dialog.Init();
            
            return dialog;
        }

        //==================================================================================================================

        public void OnClaimTapped()
        {
            DialogWait.ShowModal();
            // The dialog closes and the callback runs only after the queue flush completes, with
            // the wait modal hidden first.
            Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
                Destroy();
                _onClaimTapped.InvokeEvent();
            });
        }
    }
}
