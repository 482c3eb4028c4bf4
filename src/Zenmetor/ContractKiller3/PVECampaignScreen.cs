/*
 * Lays mission plates on a scrollable map, grouped by chapter and location, and lets the player
 * pick a mission and open a side panel for it: briefing, timer or weapon lock. On activation it
 * rebuilds the plate map from every non-hidden mission and decides, per mission, whether it plays
 * a completion, a disappearance or an appearance. Those changes are queued and a coroutine plays
 * them one after another, then chooses a plate to select. Only then does the coroutine return
 * control to the player, fire the deferred popups and run any pending init action. Selecting a
 * plate selects its chapter and hides any open side panel, then starts an auto-scroll toward the
 * plate. Map scrolling is gated jointly by a set of disabler objects and the controllable flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	public class PVECampaignScreen : TreeNodesScreen, Message.ISubscriber, MessageWeaponUpgradeBought.ISubscriber
	{
		public GameObject Blocker;
		public CampaignMap CampaignMap;
		public CampaignSelection CampaignSelection;
		public ChapterSelectionPanel ChapterSelectionPanel;
		public ChapterInfoOverlayPlate ChapterInfoOverlayPlate;
		public IntelPlate IntelPlate;
		
		public UIWidget ArrowRestrictionZone;
		public GameObject Highlighter;
		public float Speed = 10f;
		public float AutoScrollDamping = 5f;
		
    	/// <summary>
    	/// Set to true whenever a side panel opens and to false on every HideCurrentSidePanel call.
    	/// Because it is static it survives deactivation, and the reorganization coroutine reads it
    	/// at its end to reopen the panel for the selected plate.
    	/// </summary>
    	public static bool LastTimeSidePanelWasShown = false;

		/// <summary>
		/// Static, so it survives deactivation. OnSelectionChanged updates it, and the coroutine
		/// uses it to reselect the same mission unless a mission was just completed.
		/// </summary>
		private static string _lastSelectedMissionId;

		/// <summary>
		/// Missions that are shown in the state before the latest completion but not in the current
		/// one. The coroutine plays their disappear animation and then removes them from their
		/// plates.
		/// </summary>
		private List<MissionRef> _missionsToHide = new List<MissionRef>();
		/// <summary>
		/// Missions that are shown now but were not shown before the latest completion. They are
		/// not added to a plate at creation time; the coroutine adds them just before their appear
		/// animation.
		/// </summary>
		private List<MissionRef> _missionsToShow = new List<MissionRef>();
		/// <summary>
		/// Every object currently asking to disable map scrolling. Scrolling is enabled only when
		/// this set is empty and _canBeControlled is true.
		/// </summary>
		private HashSet<UnityEngine.Object> _mapScrollDisablers = new HashSet<UnityEngine.Object>();
		private bool _canBeControlled = false;
		private string _lastCompletedMissiondID;
		/// <summary>
		/// Copy of the completed-missions list without its final entry. It stands for the player's
		/// progress before the latest completion and is compared against the current progress.
		/// </summary>
		private List<CompletedMissionData> _completedMissionsExceptLast;
		/// <summary>
		/// Set in CreatePlate when a mission's id matches _lastCompletedMissiondID. The coroutine
		/// plays its completion animation and then clears it.
		/// </summary>
		private MissionRef _lastCompletedMission = null;

		/// <summary>
		/// Chapter to location to plate. Each location has exactly one plate, and missions sharing
		/// a location are stacked on it through AddMission.
		/// </summary>
		private Dictionary<ChapterRef, Dictionary<LocationRef, MissionNodePlate>> _platesMap = new Dictionary<ChapterRef, Dictionary<LocationRef, MissionNodePlate>>();

		private ChapterRef _selectedChapter = null;
		private ChapterRef _currentChapter = null;
		/// <summary>
		/// Set by OnChapterSelected and consumed in the next Update, so CheckSelection runs a frame
		/// later rather than inside the chapter callback.
		/// </summary>
		private bool _chapterChangedCheckSelection = false;
		private MissionNodePlate _selectedPlate = null;
		
        private MissionNodePlate _focusedPlate = null;
        private bool _autoScroll = false;
        /// <summary>
        /// Records whether the running auto-scroll also disables user scrolling. A map press
        /// cancels the auto-scroll only when this is false.
        /// </summary>
        private bool _autoScrollBlocksScroll = false;
        /// <summary>
        /// Offset added to the scroll target. With a side panel open it shifts by half the panel
        /// width; otherwise it is (0, -80).
        /// </summary>
        private Vector3 _autoScrollFocusShift;
	
		private List<MissionRef> _allMissions;

		public bool HasSidePanel { get { return _currentSidePanel != null; } }
		CampaignScreenSidePanel _currentSidePanel = null;

		/// <summary>
		/// Static per-chapter memory of the last selected plate. CheckSelection prefers this plate
		/// when returning to a chapter.
		/// </summary>
		private static Dictionary<ChapterRef, MissionNodePlate> _lastSelectedPlateInChapter = new Dictionary<ChapterRef, MissionNodePlate>();
		
		//-----------------------------------------------
	    public void Init(Action<PVECampaignScreen> delayedInitAction)
	    {
	        if (IsReorganizing)
	        {
	            _delayedInitAction = delayedInitAction;
	        }
	        else
	        {
	            delayedInitAction.InvokeEvent(this);
	        }
	    }

	    protected void Start()
	    {
	        CampaignMap.OnPress += OnMapPress;
	    }
	    
	    protected void Update()
	    {
	        // Runs the deferred selection check requested by OnChapterSelected, then clears the
	        // request.
	        if (_chapterChangedCheckSelection)
	        {
	            CheckSelection();
	            _chapterChangedCheckSelection = false;
	        }

	        // Env.isSidePanel is a request raised elsewhere to close the side panel; it is reset
	        // here after the panel is hidden.
	        if (Env.isSidePanel)
	        {
	            HideCurrentSidePanel();
	            Env.isSidePanel = false;
	        }
	    }
		
		//-----------------------------------------------
		public override string TopPanelTitle
		{
			get { return "LID_CAMPAIGN_SCREEN_TITLE"; }
		}
		
		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Campaign; }
		}
		
		public override Action Play
		{
			get { return OnPlayButton; }
		}
		
        public bool IsReorganizing { get; private set; }
        private Action<PVECampaignScreen> _delayedInitAction;

		public override bool IsCached()
		{
			return true;
		}

		/// <summary>
		/// Rebuilds all plates on each activation. GetRefs and CreatePlate read _allMissions and
		/// the completion fields, so those must be set before Populate.
		/// </summary>
		protected override void OnActivate()
		{
			CampaignMap.OnActivate();
			CampaignSelection.SetTarget(null);
			ToggleHighlighter(false);

			_platesMap.Clear();
			_allMissions = Env.play.reference.GetAll<MissionRef>().FindAll(m => !m.hidden);

		    // Completion changes are staged only once per completed mission: MapChangesShowed is
		    // set to true here so that a later activation does not replay them.
		    if(Env.staticData.LastMissionCompleted && !Env.staticData.MapChangesShowed)
		    {
				_lastCompletedMissiondID = Env.play.GetLastCompletedMissionId();
				_completedMissionsExceptLast = Env.play.rules.gameState.PlayerData.CompletedMissions_02.ToList();
			    // Drops the newest completed entry so the list reflects progress before the latest
			    // completion.
			    _completedMissionsExceptLast.RemoveAt(_completedMissionsExceptLast.Count - 1);
			    Env.staticData.MapChangesShowed = true;
		    }
		    else
		    {
		        // A null id makes CreatePlate compare the current state against itself, so no
		        // appear or disappear is queued.
		        _lastCompletedMissiondID = null;
		    }
		    Populate();

			ChapterSelectionPanel.Init(OnChapterSelected);
			
			// The NGUI clip region stores its width in z and its height in w.
			var mapSize = new Vector2(ScrollView.panel.baseClipRegion.z, ScrollView.panel.baseClipRegion.w);
			CampaignMap.Init(mapSize);

		    StartCoroutine(MapReorganizationCoroutine());

			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
		}

		/// <summary>
		/// Clears the per-activation state; the static fields deliberately survive.
		/// </summary>
		protected override void OnDeactivate()
		{
			CampaignMap.OnDeactivate();

			_missionsToHide.Clear();
			_missionsToShow.Clear();
			_mapScrollDisablers.Clear();

			_lastCompletedMission = null;
			_selectedChapter = null;
			_currentChapter = null;

			_selectedPlate = null;
			_focusedPlate = null;
			_autoScroll = false;
			_autoScrollBlocksScroll = false;

			_currentSidePanel = null;

			GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
		}
		
		/// <summary>
		/// Analytics screen name. It uses the selected chapter's episode id, falling back to the
		/// current chapter's. When a panel is open it appends the panel type name with the
		/// CampaignScreenSidePanel prefix stripped, so a CampaignScreenSidePanelBriefing gives
		/// "PVEregion" + episode id + "Briefing".
		/// </summary>
		public override string GetScreenName()
		{
			return "PVEregion" + (_selectedChapter != null ? _selectedChapter.episode_id : _currentChapter.episode_id) + (_currentSidePanel != null ? _currentSidePanel.GetType().ToString().Replace("Zenmetor.ContractKiller3.CampaignScreenSidePanel", string.Empty) : string.Empty);
		}

		//----------------------------------------------------------
		// SELECTION
		//----------------------------------------------------------
		protected void SetSelection(MissionNodePlate plate)
		{
			SetSelection(plate, true);
		}

		/// <summary>
		/// Selects the plate's chapter first, which also hides any side panel. It then shows the
		/// selector only if asked, starts a blocking auto-scroll to the plate and puts the selector
		/// in compact mode before the base selection.
		/// </summary>
		protected void SetSelection(MissionNodePlate plate, bool showSelector)
		{
			SelectChapterWithPlate(plate);
			CampaignSelection.SetTarget(showSelector ? plate : null);
			SetFocusedPlate(plate, true);
			CampaignSelection.ToggleFullMode(false);
			base.SetSelection(plate);
		}

		//----------------------------------------------------------
		// MAP INIT
		//----------------------------------------------------------
		protected override void UpdatePlates()
		{
		}

		//----------------------------------------------------------
		// CLICK~
		//----------------------------------------------------------
		public override void OnPlateClicked(TreeNodePlate plate)
		{
		    
		}

		/// <summary>
		/// Selection happens on press only, after passing the control, open-panel, selectability
		/// and lock checks. A release only restores the selector scale, which shrinks to 0.85 while
		/// pressed.
		/// </summary>
		public override void OnPlatePressed(TreeNodePlate plate, bool pressed)
		{
            if (pressed)
            {
                if (!_canBeControlled)
                    return;

                // Pressing the plate whose panel is already open does nothing.
                if (_currentSidePanel != null && plate == _selectedPlate)
                    return;

                var missionPlate = plate as MissionNodePlate;
                if (!missionPlate.CanBeSelected)
			        return;
			        
                if (plate.State == TreeNodePlateState.LOCKED)
                    return;

                base.OnPlateClicked(plate);
                ShowSidePanelForSelectedPlate();
            }

            CampaignSelection.SetTargetScale(pressed ? 0.85f : 1);
		}
        //----------------------------------------------------------
        // TreeNodesScreen
        //----------------------------------------------------------
        protected override List<TreeNodeRef> GetRefs()
		{
		    return _allMissions.Cast<TreeNodeRef>().ToList();
		}


        /// <summary>
        /// Returns false for every id; plate state is set explicitly in CreatePlate.
        /// </summary>
        protected override bool IsRefEarned(string id)
        {
            return false;
        }

        protected override bool IsRefLocked(string id)
        {
            return false;
        }

        /// <summary>
        /// Remembers the selection both globally and per selected chapter, which feeds the
        /// coroutine and CheckSelection.
        /// </summary>
        protected override void OnSelectionChanged(TreeNodePlate selectedPlate)
        {
            _selectedPlate = selectedPlate as MissionNodePlate;
            if (_selectedPlate != null && _selectedPlate.CurrentMission != null)
            {
                _lastSelectedMissionId = _selectedPlate.CurrentMission.id;
            }

            if (_selectedChapter != null && _selectedPlate != null)
            {
                _lastSelectedPlateInChapter[_selectedChapter] = _selectedPlate;
            }
        }
        
        //----------------------------------------------------------
        // Buttons
        //----------------------------------------------------------
        public void OnPlayButton()
        {
            if (!_canBeControlled)
                return;

            if (ChapterInfoOverlayPlate.IsActive())
                return;
                
            if (_currentSidePanel == null)
            {
                ShowSidePanelForSelectedPlate();
            }
            else
            {
                _currentSidePanel.OnPlayButton();
            }
        }
		
		protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef)
		{
			MissionRef mission = (MissionRef)nodeRef;
			// The Vector2 is widened to a Vector3 with z = 0.
			return new Vector2(mission.location_ref.x, mission.location_ref.y);
		}

		/// <summary>
		/// needAppear is true when the mission is hidden in current progress. needDisappear is true
		/// when it was hidden before the latest completion, or equals needAppear when nothing was
		/// just completed. If both are true the mission is skipped. If it is shown now but not
		/// before, it is queued to appear. If it was shown before but not now, it is queued to
		/// hide. Otherwise it is simply added. The method returns a plate only when it creates a
		/// new one, so later missions at the same location return null.
		/// </summary>
		protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef)
		{
			MissionRef mission = (MissionRef)nodeRef;
		    var needAppear = !Env.play.IsMissionShown(nodeRef.id);
            var needDisappear = !string.IsNullOrEmpty(_lastCompletedMissiondID) ? !Env.play.IsMissionShown(nodeRef.id, _completedMissionsExceptLast) : needAppear;

            if (needAppear && needDisappear)
		        return null;

		    var needToBeCreated = false;
		
			MissionNodePlate plate = GetPlate(mission);
			if (plate == null)
			{
				// A plate is created only for a location without one, so AddPlate never gets a
				// duplicate location.
				plate = base.CreatePlate(null) as MissionNodePlate;
				plate.SetMarkerRestrictionWidget(ArrowRestrictionZone);
				plate.Chapter = mission.chapter_ref;
				plate.SetState(TreeNodePlateState.AVAILABLE);
				plate.transform.localPosition = GetNodeCoords(mission);
    			AddPlate(mission.chapter_ref, mission.location_ref, plate);
				needToBeCreated = true;
			}

		    if (needDisappear && !needAppear)
		    {
		        _missionsToShow.Add(mission);
		    }
		    else if (nodeRef.id == _lastCompletedMissiondID)
		    {
		        _lastCompletedMission = mission;
		        plate.AddMission(mission);
		    }
		    else if (!needDisappear && needAppear)
		    {
		        _missionsToHide.Add(mission);
		        plate.AddMission(mission);
		    }
		    else
		    {
		        plate.AddMission(mission);    
		    }

		    if (mission.mission_type == Model.MissionType.pvp)
		    {
		        plate.IsPVP = true;   
		    }
		    
            return needToBeCreated ? plate : null;
		}

		/// <summary>
		/// Overlay and intel setup runs only when the chapter actually changes; Refresh forces it
		/// by clearing _selectedChapter first. While the overlay is active the intel plate is
		/// hidden, the selection is dropped and the Play button is locked.
		/// </summary>
		private void OnChapterSelected(ChapterRef selectedChapter)
		{
			bool needToSelectPlate = _selectedChapter != selectedChapter;

			_selectedChapter = selectedChapter;
			if (needToSelectPlate)
			{
				ChapterInfoOverlayPlate.Init(_selectedChapter, Refresh);

				// set intel info
				if (ChapterInfoOverlayPlate.IsActive())
				{
					IntelPlate.Hide();
					CampaignSelection.SetTarget(null);
					_selectedPlate = null;

                    if (ScreensManager.Instance != null)
                    {
                        ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
                    }
				}
				else
				{
					IntelPlate.Init(_selectedChapter, _lastCompletedMission, _completedMissionsExceptLast);

                    if (ScreensManager.Instance != null)
                    {
                       ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
                    }
				}

                bool isEpisodeBackground = _selectedChapter == null;  
                if (!isEpisodeBackground)
                {
                    Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
                }
            }

			// Each plate is shown only if it belongs to the selected chapter and no overlay covers
			// the map, so every other chapter's plates are hidden.
			bool isOverlayVisible = ChapterInfoOverlayPlate.IsActive(); 
			foreach (var chapter in _platesMap.Keys)
			{
				bool isChapterVisible = chapter == selectedChapter && !isOverlayVisible;
				foreach (MissionNodePlate plate in _platesMap[chapter].Values)
				{
					plate.SetShown(isChapterVisible);
				}
			}
			
			_chapterChangedCheckSelection = !isOverlayVisible;
		}
		
	    /// <summary>
	    /// A press cancels only an auto-scroll that leaves user scrolling enabled. Any release
	    /// closes the side panel.
	    /// </summary>
	    private void OnMapPress(bool press)
	    {
	        if (!_canBeControlled)
	            return;
	            
	        if (press && _autoScroll && !_autoScrollBlocksScroll)
	        {
	            ToggleAutoScroll(false);
	        }
	        if (!press)
	        {
	            HideCurrentSidePanel();
	        }
	    }

	    /// <summary>
	    /// Ignored while inactive or reorganizing. Otherwise it closes the panel and refreshes the
	    /// icon on every plate.
	    /// </summary>
	    public void OnWeaponUpgradeBought(WeaponUpgradeRef upgrade)
	    {
	        if (isActivated && !IsReorganizing)
	        {
                HideCurrentSidePanel();
                _plates.ForEach(p => (p as MissionNodePlate).UpdateIcon());
	        }
	    }

        /// <summary>
        /// Reorganizes nodes
        /// </summary>
        private System.Collections.IEnumerator MapReorganizationCoroutine()
		{
		    IsReorganizing = true;
		    // Copied before the animated selections below, which may overwrite the static value.
		    var lastSelectedMissionId = _lastSelectedMissionId;
		    
			_currentChapter = GetCurrentChapter();
			ChapterSelectionPanel.Select(_currentChapter);

            var selectionDampingBefore = CampaignSelection.Damping;
            var autoScrollDampingBefore = AutoScrollDamping;
            // Faster springs during reorganization; for example, an AutoScrollDamping of 5 becomes
            // 8 and is restored at the end.
            CampaignSelection.Damping *= 1.6f;
            AutoScrollDamping *= 1.6f;
            
            ToggleMapCanBeControlled(false);

		    var nextFrame = new WaitForEndOfFrame();
		    yield return nextFrame;
		    yield return nextFrame;
		    
			if (_lastCompletedMission != null)
			{
				var plate = GetPlate(_lastCompletedMission);
                SetSelection(plate, false);
                
				// Waits until AutoScrollToFocusedMission has brought the plate within range and
				// switched the auto-scroll off.
				while (_autoScroll)
				{
				    yield return nextFrame;
				}

			    plate.PlayCompletion();
                IntelPlate.TryPlayAnimation(plate);
			    
			    // The highlighter is shown only while the intel plate actually animates.
			    var showHighlight = IntelPlate.IsAnimating(); 
                if (showHighlight)
				{
                    ToggleHighlighter(true);
				}

				while (plate.IsAnimating() || IntelPlate.IsAnimating())
				{
				    yield return nextFrame;
				}
				
				if (showHighlight)
				{
				    ToggleHighlighter(false);
				}

			    plate.RemoveMission(_lastCompletedMission);
                _lastCompletedMission = null;
			}
			
			foreach (var mission in _missionsToHide)
			{
				var plate = GetPlate(mission);
                SetSelection(plate, false);
                SelectChapter(mission.chapter_ref);
                
				// If the plate is hidden because its chapter is not selected, this does not wait
				// for scrolling.
				while (_autoScroll && plate.IsShown)
				{
				    yield return nextFrame;
				}

                plate.PlayDisappear();

				while (plate.IsAnimating())
				{
				    yield return nextFrame;
				}

			    plate.RemoveMission(mission);
			}
			
			foreach (var mission in _missionsToShow)
			{
				var plate = GetPlate(mission);
                SetSelection(plate, false);
                SelectChapter(mission.chapter_ref);

			    while (_autoScroll && plate.IsShown)
				{
				    yield return nextFrame;
				}

			    // The mission is added only here, so it does not appear on the map before its
			    // animation.
			    plate.AddMission(mission);
			    plate.PlayAppear();
			    
			    if (plate.IsKeyMission) ToggleHighlighter(true);
				while (plate.IsAnimating())
				{
				    yield return nextFrame;
				}
				if (plate.IsKeyMission) ToggleHighlighter(false);
			}

            // Marks the lowest-ordered mission in each chapter and remembers the one in the
            // current chapter.
            MissionNodePlate recommendedPlateInCurrentChapter = null; 
		    foreach (var chapter in _platesMap.Keys)
		    {
		        MissionNodePlate recommendedPlate = FindRecommendedMissionPlate(chapter);
		        if (recommendedPlate != null)
		        {
		            recommendedPlate.SetRecommended();
                    if (chapter == _currentChapter)
                        recommendedPlateInCurrentChapter = recommendedPlate;
		        }
		    }

            var plateToSelect = GetPlate(lastSelectedMissionId); 
		    // After a fresh completion, the recommended plate of the current chapter wins over the
		    // remembered selection. If the result is null or locked, the first unlocked plate in
		    // _plates is used.
		    if (plateToSelect == null || !string.IsNullOrEmpty(_lastCompletedMissiondID))
		    {
                plateToSelect = recommendedPlateInCurrentChapter;
		    }
		    
		    if(plateToSelect == null || plateToSelect.State == TreeNodePlateState.LOCKED)
		        plateToSelect = _plates.Find(p => p.State != TreeNodePlateState.LOCKED) as MissionNodePlate;
            SetSelection(plateToSelect);

            if (LastTimeSidePanelWasShown)
            {
                ShowSidePanelForSelectedPlate();
            }

            while (!CampaignSelection.IsTargetSelected || _autoScroll)
			{
			    yield return nextFrame;
			}

		    while (_currentSidePanel != null && _currentSidePanel.IsAnimating())
		    {
		        yield return nextFrame;
		    }
		    // Control and the original dampings are restored before the popup chain.
		    // IsReorganizing is cleared partway through the chain, so weapon-upgrade messages are
		    // handled again from that point.
		    ToggleMapCanBeControlled(true);
            
            CampaignSelection.Damping = selectionDampingBefore;
            AutoScrollDamping = autoScrollDampingBefore;
            Env.rateMe.TryToShow();
            Env.play.TryToShowOneTimeOffer();
            Env.offers.TryShowLimitedTimeOfferPopup();   //start Limit Time Offer Popups
            Env.play.TryToShowCVAOffer();
            Env.notifications.TryShowEnableAnyNotificationsPopup();
            Env.play.TryToShowStoryDialog(Env.play.GetLastCompletedMissionId(),StoryDialogRef.Placement.AfterMission);
            IsReorganizing = false;
			Env.events.TryShowNewVIPEventPopup();
            Env.play.TryToShowPresentationEarlyUnlockPopup(); 

            Env.SyncMailLeaderboards(null);
            
            // Cleared before invoking so the action runs once and a new one can be stored later.
            var delayedInitAction = _delayedInitAction;
            _delayedInitAction = null;
            delayedInitAction.InvokeEvent(this);
		}

	    private MissionNodePlate GetPlate(string missionId)
	    {
            // An empty id gives null without a reference lookup.
            return string.IsNullOrEmpty(missionId) ? null : GetPlate(Env.play.reference.Get<MissionRef>(missionId));
	    }
	    
		/// <summary>
		/// Returns null when the chapter or the location has no plate.
		/// </summary>
		private MissionNodePlate GetPlate(MissionRef mission)
		{
			MissionNodePlate plate = null;
			Dictionary<LocationRef, MissionNodePlate> platesInChapter;
			if (_platesMap.TryGetValue(mission.chapter_ref, out platesInChapter))
			{
    			platesInChapter.TryGetValue(mission.location_ref, out plate);
			}
			return plate;
		}

		private void AddPlate(ChapterRef chapter, LocationRef location, MissionNodePlate plate)
		{
			Dictionary<LocationRef, MissionNodePlate> platesInChapter;
			if (!_platesMap.TryGetValue(chapter, out platesInChapter))
			{
				platesInChapter = new Dictionary<LocationRef, MissionNodePlate>();
				_platesMap.Add(chapter, platesInChapter);
			}
			// Dictionary.Add throws on a repeated location; CreatePlate calls this only after
			// GetPlate returned null.
			platesInChapter.Add(location, plate);
		}
		
		/// <summary>
		/// Passed to the overlay as its callback. Nulling _selectedChapter makes OnChapterSelected
		/// treat the same chapter as new and rerun its setup.
		/// </summary>
		private void Refresh()
		{
			ChapterSelectionPanel.Refresh();
			ChapterRef selectedChapter = _selectedChapter;
			_selectedChapter = null;
			OnChapterSelected(selectedChapter);
		}
		
		private void ToggleHighlighter(bool highlighterEnabled)
		{	
			Highlighter.SetActive(highlighterEnabled);
		}

		/// <summary>
		/// The Blocker object is active exactly when the map cannot be controlled. Scrolling is
		/// toggled using this screen as the commander.
		/// </summary>
		private void ToggleMapCanBeControlled(bool toggle)
		{
			_canBeControlled = toggle;
			Blocker.gameObject.SetActive(!toggle);
			ToggleMapScroll(toggle);
		}

		private void ToggleMapScroll(bool scrollEnabled)
		{
		    ToggleMapScroll(scrollEnabled, this);
		}

		/// <summary>
		/// Each commander adds or removes only itself. For example, with a side panel open,
		/// enabling via this screen still leaves scrolling off until the panel removes itself. When
		/// nothing changes the method returns early; otherwise momentum is cleared and the spring
		/// disabled.
		/// </summary>
		public void ToggleMapScroll(bool scrollEnabled, UnityEngine.Object commander)
		{
		    var couldBeEnabled = ScrollView.enabled;
            if (scrollEnabled)
            {
                _mapScrollDisablers.Remove(commander);
            }
            else
            {
                _mapScrollDisablers.Add(commander);
            }
		    var shouldBeEnabled = _mapScrollDisablers.Count == 0 && _canBeControlled;
            if (couldBeEnabled == shouldBeEnabled)
                return;
		    ScrollView.enabled = shouldBeEnabled;
            ScrollView.currentMomentum = Vector3.zero;
		    if (shouldBeEnabled)
		    {
                ScrollView.Press(true);
                ScrollView.Press(false);
		    }
            ScrollView.DisableSpring();
		}
		
		/// <summary>
		/// Picks the plate with the lowest order_number among plates holding a mission, skipping
		/// order -1. For orders 3, 1 and -1 it returns the plate with 1. Returns null when no plate
		/// qualifies.
		/// </summary>
		private MissionNodePlate FindRecommendedMissionPlate(ChapterRef chapter)
		{
            MissionNodePlate plate = null;
		    foreach (var p in _platesMap[chapter].Values)
            {
                if (p.CurrentMission == null)
                    continue;

                if (GetPlateMissionOrder(p) == -1)//if it is last mission
                    continue;
                
                if(plate == null || GetPlateMissionOrder(p) < GetPlateMissionOrder(plate))
                    plate = p;
            }
            return plate;
		}
		
		/// <summary>
		/// The first uncompleted chapter in order, or the last chapter once all are completed.
		/// </summary>
		private ChapterRef GetCurrentChapter()
		{
			var sortedChapters = Env.play.reference.GetAll<ChapterRef>().OrderBy(c => c.order).ToList();
		    var currentChapter = sortedChapters.FirstOrDefault(c => !Env.play.IsChapterCompleted(c));
		    return currentChapter ?? sortedChapters.Last();
		}
		
		private int GetPlateMissionOrder(MissionNodePlate plate)
		{
		    return plate.CurrentMission.order_number;
		}

		/// <summary>
		/// A null plate, or a plate without a mission, selects a null chapter.
		/// </summary>
		private void SelectChapterWithPlate(TreeNodePlate plate)
		{
			var mission = (plate == null ? null : (plate as MissionNodePlate).CurrentMission);
			SelectChapter(mission == null ? null : mission.chapter_ref);
		}
		
		/// <summary>
		/// Acts only when nothing is selected or the selection belongs to another chapter. It takes
		/// the remembered plate for the chapter if it is shown and selectable, otherwise the first
		/// such plate in dictionary order, or null if none.
		/// </summary>
		private void CheckSelection()
		{
			if (_selectedPlate == null || _selectedPlate.Chapter != _selectedChapter)
			{
				MissionNodePlate plateBefore;
				_lastSelectedPlateInChapter.TryGetValue(_selectedChapter, out plateBefore);

				Dictionary<LocationRef, MissionNodePlate> plates;
			    _platesMap.TryGetValue(_selectedChapter, out plates);

				MissionNodePlate selectedPlate = null;
			    if (plates != null)
			    {
			        foreach (var plate in plates.Values)
			        {
			            if (plate.IsShown && plate.CanBeSelected)
			            {
			                if (plateBefore == plate || selectedPlate == null)
			                {
			                    selectedPlate = plate;
			                }
			            }
			        }
			    }
				if (_selectedPlate != selectedPlate)
				{
					SetSelection(selectedPlate);
				}
			}
		}

        /// <summary>
        /// Auto-scroll steps run in LateUpdate, after all Update calls of the frame.
        /// </summary>
        private void LateUpdate()
        {
            if (_autoScroll)
            {
                AutoScrollToFocusedMission();
            }
        }

        private void ToggleAutoScroll(bool scrollEnabled)
        {
            ToggleAutoScroll(scrollEnabled, true);
        }

        /// <summary>
        /// If blockMapScroll = FALSE, user can control map and panel at the same time
        /// </summary>
        private void ToggleAutoScroll(bool scrollEnabled, bool blockMapScroll)
        {
            _autoScroll = scrollEnabled;
            if (scrollEnabled)
            {
                _autoScrollBlocksScroll = blockMapScroll;
            }
            if (_autoScroll)
            {
                ToggleMapScroll(!_autoScrollBlocksScroll);
            }
            else
            {
                ToggleMapScroll(true);
            }
        }

        /// <summary>
        /// For example, a 600-wide side panel gives a shift of (-300, 0, 0).
        /// </summary>
        public void SetFocusedPlate(MissionNodePlate plate, bool blockScroll)
        {
            _focusedPlate = plate;
            ToggleAutoScroll(true, blockScroll);
            _autoScrollFocusShift = _currentSidePanel != null ? new Vector3(-_currentSidePanel.GetSize().x / 2, 0, 0) : new Vector3(0, -80f, 0);
        }

		public void SelectChapter(ChapterRef chapter)
		{
			HideCurrentSidePanel();
			ChapterSelectionPanel.Select(chapter);
		}
		
        /// <summary>
        /// Target offset is the negated plate position plus the shift, clamped to the map bounds
        /// scaled by MapSpeed, minus the current scroll position. A spring moves part of the way
        /// there each frame, and scrolling stops once the remaining distance is below 0.5. With a
        /// plate at (300, 100) and no panel, the unclamped target is (-300, -180).
        /// </summary>
        private void AutoScrollToFocusedMission()
        {
            if (_focusedPlate == null)
            {
                ToggleAutoScroll(false);
                return;
            }

            var mapOffset = - _focusedPlate.transform.localPosition + _autoScrollFocusShift;
            // The first BoxCollider under the scroll view, inactive ones included, is taken as the
            // map bounds.
            var bounds = ScrollView.GetComponentsInChildren<BoxCollider>(true)[0];
            var panel = ScrollView.GetComponent<UIPanel>();

            var xLimit = (bounds.size.x - panel.GetViewSize().x) * 0.5f * CampaignMap.MapSpeed;
            var topLimit = (bounds.size.y - panel.GetViewSize().y) * 0.5f - panel.topAnchor.relative;
            var bottomLimit = (bounds.size.y - panel.GetViewSize().y) * 0.5f -  panel.bottomAnchor.relative;


            var yLimitTop = topLimit * CampaignMap.MapSpeed;
            var yLimitBottom = bottomLimit * CampaignMap.MapSpeed;
            mapOffset.x = Mathf.Clamp(mapOffset.x, -xLimit, xLimit); 
            mapOffset.y = Mathf.Clamp(mapOffset.y, -yLimitTop, yLimitBottom);

            mapOffset -= ScrollView.transform.localPosition * CampaignMap.MapSpeed;
            
            var delta = mapOffset.magnitude;
            mapOffset = NGUIMath.SpringLerp(Vector3.zero, mapOffset, AutoScrollDamping, RealTime.deltaTime);

            ScrollView.MoveRelative(mapOffset);
            
            if(delta < 0.5f)
                ToggleAutoScroll(false);
        }

		/// <summary>
		/// Does nothing while the overlay is active. A PVP plate switches to the PVP screen instead
		/// of opening a panel. Otherwise the panel opens, the selector goes to full mode, and the
		/// map is focused with blocking scroll and its scale reset.
		/// </summary>
		public void ShowSidePanelForSelectedPlate()
		{
		    if (ChapterInfoOverlayPlate.IsActive())
				return;

			if (_selectedPlate != null)
			{
				var mission = _selectedPlate.CurrentMission;
				Debug.Log("Mission:"+mission.id);

				if (_selectedPlate.IsPVP)
				{
					ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
					return;
				}

				ShowSidePanelForMission(mission);

				CampaignSelection.SetTarget(_selectedPlate);
				SetFocusedPlate(_selectedPlate, true);
				CampaignSelection.ToggleFullMode(true);
			    CampaignMap.ResetScale();
			}
		}

		private void ShowSidePanelForMission(MissionRef mission)
		{
			ShowSidePanelForMission(mission, false);
		}
		
		/// <summary>
		/// Checks in order: unmet requirements give the lock panel, an active timer gives the timer
		/// panel, and otherwise the briefing panel opens. The cheat flag reaches only the briefing.
		/// </summary>
		public void ShowSidePanelForMission(MissionRef mission, bool cheat)
		{
			if (!Env.play.rules.IsMissionRequirementsMet(mission.id))
			{
				ShowLockedPanel(mission);
			}
			else if (Env.play.rules.IsMissionLockedByTimer(mission.id, Env.serverTime.UtcNow))
			{
				ShowTimerPanel(mission);
			}
			else
			{
			    ShowBriefingPanel(mission, cheat);    
			}
		}

		private void ShowTimerPanel(MissionRef mission)
		{
			ShowSidePanel<CampaignScreenSidePanelTimer>(mission, () => CampaignScreenSidePanelTimer.Create(this));
		}

		private void ShowBriefingPanel(MissionRef mission, bool cheat)
		{
            ShowSidePanel<CampaignScreenSidePanelBriefing>(mission, cheat, () => CampaignScreenSidePanelBriefing.Create(this));
		}


		private void ShowLockedPanel(MissionRef mission)
		{
			ShowSidePanel<CampaignScreenSidePanelWeaponLock>(mission, () => CampaignScreenSidePanelWeaponLock.Create(this));
		}

		private T ShowSidePanel<T>(MissionRef mission, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
		{
			return ShowSidePanel<T>(mission, false, creationAction);
		}
		/// <summary>
		/// When replacing an open panel, the old one is hidden and its scroll disabler removed, and
		/// the new one shows with a 0.4 shift instead of 0. The back button is rebound to close the
		/// panel, and the new panel blocks map scrolling under its own name.
		/// </summary>
		private T ShowSidePanel<T>(MissionRef mission, bool cheat, Func<CampaignScreenSidePanel> creationAction) where T : CampaignScreenSidePanel
		{
		    var moveShift = _currentSidePanel == null ? 0f : 0.4f;
            if (_currentSidePanel != null)
            {
                _currentSidePanel.Hide();
                ToggleMapScroll(true, _currentSidePanel);
		        _currentSidePanel = null;
                Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
            }

			ChapterSelectionPanel.Hide();
			IntelPlate.Hide();
		    if (ScreensManager.Instance != null)
		    {
	            ScreensManager.Instance.TopBoard.SetBackAction(HideCurrentSidePanel);
		    }

			T panel = creationAction() as T;
	        _currentSidePanel = panel;
	        ToggleMapScroll(false, _currentSidePanel);

			panel.Init(mission, cheat);
			panel.Show(moveShift);

		    LastTimeSidePanelWasShown = true;
		    GameMessenger.Get<MessageBriefingSidePanelShowed>().Send(_currentSidePanel);
            Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
            return panel;
		}
		
		/// <summary>
		/// Clears the back action and the static flag even when no panel is open. When one is open,
		/// it restores the chapter and intel panels and refocuses the selected plate without
		/// blocking user scroll.
		/// </summary>
		public void HideCurrentSidePanel()
		{
		    if (ScreensManager.Instance != null)
		    {
	            ScreensManager.Instance.TopBoard.SetBackAction(null);
		    }
		    
			if (_currentSidePanel != null)
			{
				ChapterSelectionPanel.Show();
				IntelPlate.Show();
			    ToggleMapScroll(true, _currentSidePanel);
                _currentSidePanel.Hide();
				_currentSidePanel = null;
                GameMessenger.Get<MessageBriefingSidePanelHided>().Send();
                
			    if (_selectedPlate != null)
			    {
                    CampaignSelection.SetTarget(_selectedPlate);
                    SetFocusedPlate(_selectedPlate, false);
                    CampaignSelection.ToggleFullMode(false);
			    }
			    
                Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
			}

            LastTimeSidePanelWasShown = false;
		}
	}
}
