/*
 * Dialog announcing a newly reached VIP event level and its top reward weapon, with a button that
 * leads to the VIP event screen.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventNewLevelDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventNewLevelDialog";
		public LabelLocalization Title;
		public WatchdogTimerPlate Timer;
		public LabelLocalization Congrats;
		public StoreItemIcon Icon;		
		public BaseWeaponPlate IconSelector;
		public ItemStarsPlate StarsPlate;
		public LabelLocalization Name;		
		public LabelLocalization Power;
		public UnityEngine.GameObject Exclusive;

		public static VIPEventNewLevelDialog Create(VIPEventRef eventRef, int level)
		{
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventNewLevelDialog;
			result.Init(eventRef, level);
			return result;
		}

		/// <summary>
		/// The dialog is destroyed before the screen switch.
		/// </summary>
		public void OnViewEventTapped()
		{
			Destroy();
			ScreensManager.Instance.SwitchTo<VIPEventScreen>();
		}

		protected void Init(VIPEventRef eventRef, int level)
		{
			Assertion.Check(eventRef != null, "VIPEventRef is null");
			// Without a watchdog item for the event, the timer is left uninitialised.
			var watchdogItem = eventRef != null ? Env.watchdog.GetItem(eventRef.id) : null;
			if(watchdogItem != null)
            {
                Timer.Init(watchdogItem);
			}

			var rewardRef = Env.play.GetTopVIPRewardForLevel(level);
			Assertion.Check(rewardRef != null, "Can't find VIP event reward for level {0} in event {1}!", level, eventRef.id);
			Title.nonLocalizedText = Strings.GetString(rewardRef.lid_level);

			// Congrats is optional; the other view fields are used without null checks.
			if (Congrats != null)
			{
				Congrats.nonLocalizedText = Strings.GetStringFormat ("LID_NEW_VIP_LEVEL", Strings.GetString(rewardRef.lid_level));
			}

			// Only the reward's first store item is shown, and its item id must resolve to a
			// PlayerWeaponRef.
			var itemRef = Env.play.reference.Get<StoreItemRef>(rewardRef.store_item_ids[0]);
			var weapon = Env.play.reference.Get<PlayerWeaponRef>(itemRef.Get_item_id());

			Icon.Init(itemRef);
			IconSelector.Init(weapon.type);
            StarsPlate.SetCount(weapon);
			Name.nonLocalizedText = Strings.GetString(weapon.lid);
			Power.nonLocalizedText = weapon.power.ToString();

			Exclusive.SetActive(rewardRef.exclusive);

			// The base initialisation runs after every field has been filled.
			base.Init();
		}
	}
}
