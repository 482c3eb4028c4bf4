/*
 * Shows the current VIP event: a countdown to its end, the hard currency spent so far, a slider
 * with a marker for each goal at the player's current level, and a scrolling list of reward
 * plates. Every data change goes through Reopen, which fetches the current event and rebuilds the
 * whole screen, or goes to the landing screen when no event is running. Reopen runs on activation
 * and on override changes. It also runs on watchdog items added or expired that are VIP events,
 * and on changes to the hard currency amount.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventScreen : BaseScreen,
		MessageCountableAmountChanged.ISubscriber,
		MessageOverrideChanged.ISubscriber,
		MessageWatchdogItemExpired.ISubscriber,
		MessageWatchdogItemAdded.ISubscriber
	{
		public UITimer Timer;
		public LabelLocalization Name;
		public LabelLocalization Spent;
		public GameObject ToReward;
		public LabelLocalization Lack;
		public LabelLocalization Target;
		public Transform HCPlatesContainer;
		public UISlider Slider;
		public UIScrollView ScrollView;
		public UIGrid Grid;

		public GameObject ScorePlatePrefab;
		public GameObject WeaponRewardPlatePrefab;
		public GameObject RewardsPlatePrefab;

		private double _timerSeconds;
		private VIPEventRef _eventRef;

		#region BaseScreen override

		public override string TopPanelTitle { get { return "LID_VIP_EVENT_SCREEN_TITLE"; } }

		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.VIP; } }

		#endregion

		protected override void OnActivate()
		{
			Reopen();
		}

		public void OnDetailsTapped()
		{
			VIPEventDetailsDialog.Create();
		}

		private void Start()
		{
			Grid.Reposition();
			ScrollView.ResetPosition();

			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		private void OnDestroy()
		{
			// Drops every message subscription so a destroyed screen gets no more Reopen calls.
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void Update()
		{
			// The countdown runs locally from the value set in Init; the cast to int truncates the
			// fraction.
			_timerSeconds -= Time.deltaTime;
			Timer.UpdateTimer((int)_timerSeconds);
		}

		public void OnOverrideChanged()
		{
			Reopen();
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			if (Env.play.reference.Find<EntityRef>(itemId) is VIPEventRef)
			{
				Reopen();
			}
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			if (Env.play.reference.Find<EntityRef>(itemId) is VIPEventRef)
			{
				Reopen();
			}
		}

		public void OnCountableAmountChanged(string id, int amount)
		{
			if (id == CountableItem.id(CountableItem.Type.hc))
			{
				Reopen();
			}
		}

		private void Reopen()
		{
			_eventRef = Env.play.rules.RefreshAndGetCurrentVIPEvent();
			if (_eventRef != null)
			{
				Init();
			}
			else
			{
				ScreensManager.Instance.SwitchTo<LandingScreen>();
			}
		}

		private void Init()
		{
			var endTime = Env.watchdog.GetItem(_eventRef.id).ExpirationTime;
			// Seconds left until the event's watchdog entry expires, measured on server time.
			_timerSeconds = (endTime - Env.serverTime.UtcNow).TotalSeconds;

			Name.nonLocalizedText = Strings.GetString(_eventRef.Get_lid());

			var hcSpent = Env.play.GetCurrentVIPEventHCSpent();
			Spent.nonLocalizedText = hcSpent.ToString("n0");

			var prevGoal = Env.play.GetPrevVIPGoal();
			var nextGoal = Env.play.GetNextVIPGoal();
			var level = Env.play.GetCurrentVIPLevel();

			if (nextGoal != null)
			{
				ToReward.SetActive(true);
				// Lack and Target together read as a bracketed remainder. Example: a goal of 5000
				// with 3200 spent gives "(1,800" followed by the localized text and ")"; "n0" adds
				// group separators.
				Lack.nonLocalizedText = "(" + (nextGoal.hc_goal - hcSpent).ToString("n0");
				Target.nonLocalizedText = Strings.GetString("LID_TO_REWARD") + ")";
			}
			else
			{
				ToReward.SetActive(false);
			}

			// With no next goal the bar is full.
			var progress = 1.0f;
			if (nextGoal != null)
			{
				float prevProgress = 0;
				int prevValue = 0;
				if (prevGoal != null)
				{
					prevValue = prevGoal.hc_goal;
					if (prevGoal.level == level)
					{
						prevProgress = prevGoal.progress;
					}
				}
				float nextProgress = nextGoal.progress;
				int nextValue = nextGoal.hc_goal;
				// Maps the hc spent between the previous and next goals onto their progress marks.
				// The previous mark counts only if it is on the current level; otherwise it is 0.
				// Example: previous 1000 at 0.25, next 3000 at 0.5 and 2000 spent give an
				// InverseLerp of 0.5 and a bar value of 0.375.
				progress = Mathf.Lerp(prevProgress, nextProgress,
					Mathf.InverseLerp(prevValue, nextValue, hcSpent));
			}
			Slider.value = progress;

			HCPlatesContainer.DestroyChilds();
			// One marker per reward on the current level; the last one is flagged as final.
			var rewards = _eventRef.rewards.FindAll(g => g.level == level);
			for (int i = 0; i < rewards.Count; i++)
			{
				var reward = rewards[i];
				var isFinal = i == (rewards.Count - 1);
				CreateHcPlate(reward.hc_goal, reward.progress, isFinal);
			}

			// The list covers rewards of every level up to the highest goal of the current level,
			// in reverse of their stored order.
			var maxGoal = rewards.Select(g => g.hc_goal).Max();
			var goalRewards = _eventRef.rewards.FindAll(g => g.hc_goal <= maxGoal);
			goalRewards.Reverse();

			Grid.transform.DestroyChilds();
			foreach (var eventRef in goalRewards)
			{
				PlayerWeaponRef weaponRef = null;
				StoreItemRef weaponStoreItemRef = null;
				// A weapon plate is used only when the goal has exactly one store item and it
				// resolves to a weapon; anything else gets a generic rewards plate. A goal counts
				// as obtained once hc spent reaches it.
				if (eventRef.store_item_ids.Count == 1)
				{
					weaponStoreItemRef = Env.play.reference.Get<StoreItemRef>(eventRef.store_item_ids[0]);
					weaponRef = Env.play.GetRelatedWeapon(weaponStoreItemRef);
				}

				if (weaponRef != null)
				{
					CreateWeaponRewardPlate(weaponRef, weaponStoreItemRef, eventRef.exclusive,
						eventRef.hc_goal <= hcSpent, eventRef.lid_badge, eventRef.hc_goal);
				}
				else
				{
					CreateRewardsPlate(eventRef.store_item_ids, eventRef.hc_goal <= hcSpent, eventRef.lid_badge, eventRef.hc_goal);
				}
				Grid.Reposition();
			}
			ScrollView.ResetPosition();
		}

		private void CreateHcPlate(int amount, float progress, bool isFinal)
		{
			var scorePlateObject = Utils.Instantiate(ScorePlatePrefab);
			var plateTransfrom = scorePlateObject.transform;
			// Setting the parent directly keeps the world transform, so the local scale is reset
			// to one afterwards.
			plateTransfrom.parent = HCPlatesContainer;
			var localPosition = Vector3.zero;
			// Markers are placed along the bar from its centre: progress 0.75 on a 400-wide
			// foreground gives x = 100.
			localPosition.x = Mathf.RoundToInt(Slider.foregroundWidget.width * (progress - 0.5f));
			plateTransfrom.localPosition = localPosition;
			plateTransfrom.localScale = Vector3.one;
			var plate = scorePlateObject.GetComponent<VIPEventScorePlate>();
			plate.Init(amount, isFinal);
		}

		private void CreateWeaponRewardPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, bool exclusive, bool obtained, 
			string badgeLid, int hc)
		{
			var rewardPlateObject = Utils.Instantiate(WeaponRewardPlatePrefab);
			Utils.PlaceUnderAndApplyLayer(rewardPlateObject, Grid.transform);
			var rewardPlate = rewardPlateObject.GetComponent<VIPEventWeaponRewardPlate>();
			rewardPlate.Init(weapon, storeItem, exclusive, obtained, badgeLid, hc, ScrollView);
		}

		private void CreateRewardsPlate(List<string> itemIds, bool obtained, string badgeLid, int hc)
		{
			var rewardPlateObject = Utils.Instantiate(RewardsPlatePrefab);
			Utils.PlaceUnderAndApplyLayer(rewardPlateObject, Grid.transform);
			var rewardPlate = rewardPlateObject.GetComponent<VIPEventRewardsPlate>();
			rewardPlate.Init(itemIds, obtained, badgeLid, hc, ScrollView);
		}
	}
}
