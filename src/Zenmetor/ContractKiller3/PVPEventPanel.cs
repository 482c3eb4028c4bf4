/*
 * Displays one PVP event, regular or bracket, with tabs for leaderboards, rewards, milestones and
 * rules. Init takes the online path only when online with no tutorial running. If the event id is
 * missing, it shows a modal wait and syncs leaderboards. OnLeaderboardsUpdated closes the wait and
 * checks again, and if the id is still missing it switches to the disabled setup. Once enabled,
 * the panel fills the title, rank and pages, and then updates its timer on each OnNewSecond tick.
 * A missing remaining time disables it. The owner is told about each enable or disable through the
 * activity callback.
 */
using UnityEngine;
using System;

using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventPanel : MonoBehaviour, ISubscriber, MessageLeaderboardsUpdated.ISubscriber
	{
		public LabelLocalization Name;
		public Transform TitleIconOffset;
		public UITimer Timer;
		public LabelLocalization Rank;
		public UIScrollView ScrollView;
		public UIGrid UIGrid;
		public int LeaderboadPlateHeight;
		public int RewardPlateHeight;
		public int MilestonePlateHeight;
		
		public NGUIControlsLibrary.TabControl TabControl;
		public NGUIControlsLibrary.TabButton SelectedButton;
		public LeaderboardsPage Leaderboards;
		public RewardsPage Rewards;
		public MilestonesPage Milestones;
		public RulesPage Rules;

		public UIPositionsSwitcher Switcher;

		public LabelLocalization PlayerWinStreakValue;

		private string _id;
		private PVPEventRef.EventType _eventType;
		private Action<bool> _onActivityChanged;
		private string _leaderboardId;
		private bool _enabled;
		private zenmetor.Telbeto.RankedLeaderboardEntry _playerEntry;
		private int _maxEntries;
		private int _initialScrollViewBottomOffset;
		
		public void Init(int maxEntries, PVPEventRef.EventType eventType, Action<bool> onActivityChanged)
		{
			_maxEntries = maxEntries;
			_eventType = eventType;
			// Reads the event id here so it is set even on the offline path; ValidateEvent reads
			// it again.
			_id = Env.leaderboards.GetCurrentEventId(_eventType);
			_onActivityChanged = onActivityChanged;

			if (Env.props.Online && Env.tutorial == null)
			{
				ValidateEvent(UpdateLeaderboards);
			}
			else
			{
				SetupDisabled();
			}
		}
		
		void ValidateEvent(Action ifDisabled)
		{
			_id = Env.leaderboards.GetCurrentEventId(_eventType);
			
			_enabled = !string.IsNullOrEmpty(_id);
			if (_enabled)
			{
				SetupEnabled();
			}
			else
			{
				// This callback decides what happens when the id is missing. Init passes a
				// leaderboard sync, and OnLeaderboardsUpdated passes SetupDisabled, so there is at
				// most one sync per validation chain.
				ifDisabled.InvokeEvent();
			}
		}
		
		void SetupEnabled()
		{
            PVPEventRef evtRef = Env.leaderboards.GetCurrentEventRef(_eventType);
			Assertion.Check(evtRef != null);

			UpdateView(Env.leaderboards.GetCurrentEventRemainingTime(_eventType), _eventType);

			// Removes any earlier league icon, so that repeated setups do not stack icons.
			while (TitleIconOffset != null && TitleIconOffset.childCount > 0)
			{
				DestroyImmediate(TitleIconOffset.GetChild(0).gameObject);
			}

			Name.nonLocalizedText = Localization.Strings.GetString(evtRef.lid);
			PVPEventBracketRef evtBracketRef = Env.leaderboards.GetCurrentEventBracketRef(_eventType);
			if (evtBracketRef != null && !string.IsNullOrEmpty(evtBracketRef.leagueId))
			{
				PVPEventLeagueRef evtLeagueRef = Env.play.reference.Find<PVPEventLeagueRef>(evtBracketRef.leagueId);
				if (evtLeagueRef != null && !string.IsNullOrEmpty(evtLeagueRef.lid))
				{
					// A league name, when present, replaces the event name in the title.
					Name.nonLocalizedText = Localization.Strings.GetString(evtLeagueRef.lid);

					if (TitleIconOffset != null && !string.IsNullOrEmpty(evtLeagueRef.icon_path))
					{
						var obj = Utils.LoadAndInstantiate(evtLeagueRef.icon_path);
						obj.PlaceUnderAndApplyLayer(TitleIconOffset);
					}
				}
			}
			
			_leaderboardId = Env.leaderboards.GetCurrentEventTelbeToName(_eventType);
			
			UpdateRank();
			
			Leaderboards.Init(_leaderboardId, "GUI/Menu/Prefabs/PVPEventLeaderboardPlate", _maxEntries, ScrollView, UIGrid, _initialScrollViewBottomOffset, null, _eventType);
			Rewards.Init(_id, ScrollView, UIGrid);
			Milestones.Init(_id, ScrollView, UIGrid, _eventType);
			Rules.Init(evtRef, ScrollView);
			
			Switcher.SetPositionNumber(1);
			
			gameObject.SetActive(true);
			PlayerWinStreakValue.nonLocalizedText = Env.play.rules.gameState.consecutiveWins.ToString();

			// The default tab is selected only on the first setup; later revalidations keep the
			// page the user is on.
			if (_activePage == null)
			{
				TabControl.SelectItem(SelectedButton, true);
			}

			_onActivityChanged.InvokeEvent(true);
		}
		
		void SetupDisabled()
		{
			Switcher.SetPositionNumber(0);

			gameObject.SetActive(false);
			_onActivityChanged.InvokeEvent(false);
		}
		
		public void OnActivate()
		{
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
		}
		
		public void OnDeactivate()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		public void OnLeaderboardsSelected()
		{
			UpdateRank();
			UIGrid.cellHeight = LeaderboadPlateHeight;
			Select(Leaderboards);
		}
		
		public void OnRewardsSelected()
		{
			UIGrid.cellHeight = RewardPlateHeight;
			Select(Rewards);
		}
		
		public void OnMilestonesSelected()
		{
			UIGrid.cellHeight = MilestonePlateHeight;
			Select(Milestones);
		}
		
		public void OnRulesSelected()
		{
			Select(Rules);
		}

		public void OnLeaderboardsUpdated()
		{
			// Undoes the modal wait and the auto-resolver change made in UpdateLeaderboards before
			// validating again.
			Env.netflow.EnableAutoResolver();
			DialogWait.HideModal();
			ValidateEvent(SetupDisabled);
		}

		private void UpdateView(TimeSpan? timeRemaining, PVPEventRef.EventType eventType) 
		{
			// The leaderboards tick fires for every event type, so only this panel's type is
			// handled.
			if (eventType != _eventType)
				return;

			if (_enabled)
			{
				if (timeRemaining != null)
				{
					Timer.UpdateTimer((int)timeRemaining.Value.TotalSeconds);
				}
				else
				{
					// When the remaining time becomes null while the panel is enabled, the event
					// counts as over and the panel disables itself.
					SetupDisabled();
				}
			}
		}
		
		void Start()
		{
			// Captures the scroll panel's bottom anchor; Select restores this value every time it
			// is called.
			_initialScrollViewBottomOffset = ScrollView.panel.bottomAnchor.absolute;
			Env.leaderboards.OnNewSecond += UpdateView;
		}
		
		void OnDestroy()
		{
			Env.leaderboards.OnNewSecond -= UpdateView;
		}

		void OnEnable()
		{
			// Clears leftover plates from the grid each time the panel becomes active.
			while (UIGrid.transform.childCount > 0)
			{
				DestroyImmediate(UIGrid.transform.GetChild(0).gameObject);
			}
		}
		
		void UpdateRank()
		{
			int requiredEventPoints = RefUtils.GetInt(Env.play.reference, "qualification_pvp_bracketed_event_points");
			// Bracket players below the qualification point total see "N/A" and no server query is
			// made.
			if (_eventType == PVPEventRef.EventType.PVPBracketEvent && Env.play.rules.gameState.bracketEventPoints < requiredEventPoints)
			{
				Rank.nonLocalizedText = Localization.Strings.GetStringFormat("LID_MY_RANK_NUMBER", Localization.Strings.GetString("LID_N_A"));
			}
			else
			{
				Env.telbeto.GetLeaderboardPlayerEntry(_leaderboardId, OnLeaderboardPlayerEntryReceived);
			}
		}
		
		void UpdateLeaderboards()
		{
			// Pairs with OnLeaderboardsUpdated, which hides the modal and re-enables the
			// auto-resolver once the sync returns.
			DialogWait.ShowModal();
			Env.netflow.DisableAutoResolver();
			Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated, true);
			
		}

		GameObject _activePage;
		void Select(Component page)
		{
			GameObject objToSelect = page.gameObject;
			
			if (_activePage != objToSelect)
			{
				_activePage = objToSelect;
				
				// Deactivates all four pages first, then activates only the selected one.
				Leaderboards.gameObject.SetActive(false);
				Rewards.gameObject.SetActive(false);
				Milestones.gameObject.SetActive(false);
				Rules.gameObject.SetActive(false);
				
				while (UIGrid.transform.childCount > 0)
				{
					DestroyImmediate(UIGrid.transform.GetChild(0).gameObject);
				}
				
				// Deletes scroll view children until exactly one remains, skipping the grid when
				// it sits at index 0. With children [grid, a, b], this deletes a and then b.
				while (ScrollView.transform.childCount > 1)
				{
					GameObject objToDel = ScrollView.transform.GetChild(0).gameObject;
					if (objToDel == UIGrid.gameObject)
						objToDel = ScrollView.transform.GetChild(1).gameObject;
					DestroyImmediate(objToDel);
				}
				
				ScrollView.ResetPosition();
				
				_activePage.SetActive(true);
				
			}
			
			// Runs even when the page did not change.
			ScrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
		}
		
		void OnLeaderboardPlayerEntryReceived(zenmetor.Telbeto.GetLeaderboardEntriesMessage message)
		{
			string rank = Localization.Strings.GetString("LID_N_A");
			// Uses the rank of the first returned entry. A failed request or an empty entry list
			// shows "N/A".
			if (message.succeeded && message.response.entries.Count > 0)
			{
				zenmetor.Telbeto.RankedLeaderboardEntry entry = message.response.entries[0];
				rank = entry.entryValueRank.ToString();
			}
			Rank.nonLocalizedText = Localization.Strings.GetStringFormat("LID_MY_RANK_NUMBER", rank);
		}
	}
}
