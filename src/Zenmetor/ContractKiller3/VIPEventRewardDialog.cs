/*
 * Modal dialog shown for a VIP event reward. Create loads the prefab and stores the reward ids and
 * redirect flag. It then fills the message with hcGoal, builds the reward list with the plate
 * prefab and calls Init. Claiming closes the dialog. When there is exactly one reward, it is a
 * player weapon and redirect was asked for, claiming also opens the store on that weapon.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using ZenmetorStrings = Zenmetor.Localization.Strings;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventRewardDialog";
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

		public LabelLocalization Message;
		public EventRewards RewardForRank;

		private List<string> _storeItemIds;
		private bool _shouldRedirect;

		public static VIPEventRewardDialog Create(int hcGoal, List<string> storeItemIds, bool shouldRedirect)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventRewardDialog;
			dialog._storeItemIds = storeItemIds;
			dialog._shouldRedirect = shouldRedirect;

			dialog.Message.nonLocalizedText = ZenmetorStrings.GetStringFormat("LID_YOU_SPENT_DIGIT", new object[] { hcGoal });

			var loadedPlate = Utils.Load(PLATE_RESOURCE_PATH) as GameObject;
			// The plate prefab is handed to the reward list, which creates a plate for each entry.
			dialog.RewardForRank.Init(storeItemIds, false, loadedPlate);

			dialog.Init();
			return dialog;
		}

		public void OnClaimTapped()
		{
			// The dialog closes in every case; the store redirect below is only extra.
			Destroy();
			if (_storeItemIds.Count == 1)
			{
				var reward = Env.play.reference.Get<StoreItemRef>(_storeItemIds[0]);
				// Resolves the store item to its entity, and only a PlayerWeaponRef goes on to the
				// redirect.
				var entityRef = Env.play.reference.Get<EntityRef>(reward.Get_item_id());
				var weapon = entityRef as PlayerWeaponRef;

				if (weapon != null && _shouldRedirect)
				{
					var category = Env.play.GetStoreCategoryForWeaponType(weapon.type);
					Assertion.Check(category != null, "Can't find store category with weapons of type {0}!", weapon.type);
					// While the mystery box is active the redirect is skipped and claiming only
					// closes the dialog.
					if (!CustomAndroidUtils.isMysteryBoxActive)
					{
						// The callback runs on the new store screen: it opens the weapon's
						// category and selects the weapon after the screen updates.
						ScreensManager.Instance.SwitchTo<StoreScreen>(screen =>
						{
							(screen as StoreScreen).Init(category.id);
							(screen as StoreScreen).SelectAfterUpdate(weapon.id);
						});
					}
				}
			}
		}
	}
}
