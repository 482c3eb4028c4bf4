/*
 * Loads a leaderboard into a scroll view: the top entries by rank plus the player's own entry,
 * fetched as two separate requests. Init must set the board id, plate prefab, row limit, scroll
 * view and grid before the object is enabled, because OnEnable starts the sync whose callback
 * sends both requests. _actionsToDo counts replies still awaited. When it reaches zero, rows are
 * rebuilt, the player row is appended or pinned below the list, and the view scrolls to the chosen
 * row.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class LeaderboardsPage : MonoBehaviour
    {
        public LeaderboardPlate PlayerLowPlate;
        public int PlayerLowPlateSize;

        [SerializeField]
        public GameObject loadingPlate;

        [SerializeField]
        public GameObject errorPlate;

        [SerializeField]
        public GameObject titleObject;

		[SerializeField]
		public LabelLocalization statusLabel;

        /// <summary>
        /// Number of replies still awaited; a positive value stops OnLeaderboardsUpdated from
        /// starting another pair of requests.
        /// </summary>
        protected int _actionsToDo = 0;
        private List<RankedLeaderboardEntry> _allEntries;
        private RankedLeaderboardEntry _playerEntry;
        private bool _isEvent;
        private PVPEventRef.EventType _eventType;

        void OnEnable()
        {
            GetLeaderBoards();
        }

        void OnDestroy()
        {
            _allEntries = null;
            _playerEntry = null;
        }

        /// <summary>
        /// Shows the loading state and asks the leaderboards service to sync, passing
        /// OnLeaderboardsUpdated as the callback.
        /// </summary>
        public void GetLeaderBoards()
        {
            loadingPlate.SetActive(true);
            errorPlate.SetActive(false);
            Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated, false);
        }

        private string _id;
        private string _platePrefab;
        private int _maxEntries;
        private int _initialScrollViewBottomOffset;
        private UIScrollView _scrollView;
        private UIGrid _uiGrid;
        private Action<RankedLeaderboardEntry> _onLeaderboardPlayerEntryReceived;

		/// <summary>
		/// Event variant: stores the event type, which decides whether rewarded flags are computed,
		/// then runs the common Init.
		/// </summary>
		public void Init(string id, 
                         string platePrefab, 
                         int maxEntries,
                         UIScrollView scrollView, 
                         UIGrid uiGrid, 
                         int initialScrollViewBottomOffset, 
                         Action<RankedLeaderboardEntry> onLeaderboardPlayerEntryReceived,
                         PVPEventRef.EventType evtType)
		{
            _eventType = evtType;
            Init(id, platePrefab, maxEntries, scrollView, uiGrid, initialScrollViewBottomOffset, onLeaderboardPlayerEntryReceived);
		}

        public void Init(string id,
                         string platePrefab, 
                         int maxEntries,
                         UIScrollView scrollView, 
                         UIGrid uiGrid, 
                         int initialScrollViewBottomOffset, 
                         Action<RankedLeaderboardEntry> onLeaderboardPlayerEntryReceived = null)
        {
            _id = id;
            // Any id other than TopScoreVP counts as an event board. Rewarded flags are computed
            // only when the event type is also the bracket event.
            _isEvent = id != "TopScoreVP";
            _platePrefab = platePrefab;
            _maxEntries = maxEntries;
            _initialScrollViewBottomOffset = initialScrollViewBottomOffset;
            _scrollView = scrollView;
            _autoScroll = _scrollView.GetComponent<ScrollViewAutoScroll>();
            _uiGrid = uiGrid;
            _onLeaderboardPlayerEntryReceived = onLeaderboardPlayerEntryReceived;
            _actionsToDo = 0;
        }

        //Callback
        protected virtual void OnLeaderboardsUpdated()
        {
            if (statusLabel != null)
            {
                statusLabel.gameObject.SetActive(false);
            }

			if (titleObject != null)
	            titleObject.SetActive(true);

            // Sends both requests only when none are pending; a sync callback that arrives while a
            // pair is in flight is ignored.
            if (_actionsToDo <= 0)
            {
                _actionsToDo = 2;
                loadingPlate.SetActive(true);
                errorPlate.SetActive(false);

                Env.telbeto.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, OnLeaderboardEntriesReceived);
                Env.telbeto.GetLeaderboardPlayerEntry(_id, OnLeaderboardPlayerEntryReceived);
            }
        }

        protected void OnLeaderboardEntriesReceived(GetLeaderboardEntriesByRankRangeMessage message)
        {

            // On failure the list is set to null, so ActionComplete skips rebuilding the rows and
            // the error plate is shown.
            if (message.succeeded)
            {
                _allEntries = message.response.entries;
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
            }
            else
            {
                _allEntries = null;
                AppLogger.Error("Get GetLeaderboardEntriesByRankRange failed. {0}", message.response.description);
                loadingPlate.SetActive(false);
                errorPlate.SetActive(true);
            }

            ActionComplete();
        }

        protected void OnLeaderboardPlayerEntryReceived(GetLeaderboardEntriesMessage message)
        {
            if (message.succeeded)
            {

                // An empty response leaves no player entry, so no player row is appended or
                // pinned.
                if (message.response.entries.Count > 0)
                {
                    _playerEntry = message.response.entries[0];
                }
                else
                {
                    _playerEntry = null;
                }
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
            }
            else
            {
                _playerEntry = null;
                AppLogger.Error("Get GetLeaderboardEntriesByRankRange failed. {0}", message.response.description);
            }

            // The callback receives the player entry, or null if the request failed or returned
            // nothing.
            _onLeaderboardPlayerEntryReceived.InvokeEvent(_playerEntry);
            ActionComplete();
        }

        /// <summary>
        /// Runs once per reply. Only the last reply does the layout, and only while the page is
        /// still active in the hierarchy.
        /// </summary>
        protected void ActionComplete()
        {
            _actionsToDo--;
            if (_actionsToDo <= 0 && this.gameObject.activeInHierarchy)
            {
                if (_allEntries != null)
                {
                    ShowLeaderboardEntries();
                }

                if (_playerEntry != null)
                {
                    ShowPlayerLeaderboardEntry();
                }

                // Scrolls to the row that the steps above stored in _scrollTarget.
                _autoScroll.ScrollTo(_scrollTarget);
            }
        }

        private void ShowLeaderboardEntries()
        {
            // Clears the old rows first so a reload does not duplicate them; the scroll position
            // is reset once all rows are added.
            _uiGrid.transform.DestroyChilds();
            foreach (RankedLeaderboardEntry entry in _allEntries)
            {
                CreateLeaderboardPlate(entry);
            }
            _scrollView.ResetPosition();
        }

        private Transform _scrollTarget;
        private ScrollViewAutoScroll _autoScroll;
        private void ShowPlayerLeaderboardEntry()
        {
            // A rank within the limit already appears among the top rows, where it was marked when
            // built; only ranks beyond _maxEntries are handled here.
            long rank = _playerEntry.entryValueRank;
            if (rank > _maxEntries)
            {
                // A rank just past the limit is appended as an ordinary row, for example rank 51
                // on a 50-row board. Any lower rank goes to the fixed plate below the list.
                if (rank == _maxEntries + 1)
                {
                    //Add next to the last
                    _scrollTarget = CreateLeaderboardPlate(_playerEntry).transform;
                }
                else
                {
                    bool rewarded = true; // in case we are not looking at an event, this is not shown
                    if (_isEvent && _eventType == PVPEventRef.EventType.PVPBracketEvent)
                    {
                        rewarded = _playerEntry.value >= Env.play.reference.GetInt("qualification_pvp_bracketed_event_points");
                    }
                    // add at the bottom
                    PlayerLowPlate.Init(_playerEntry, _scrollView, true, rewarded);
                    PlayerLowPlate.gameObject.SetActive(true);
                    // Raises the scroll view's bottom anchor by the pinned plate's height, then
                    // targets the last grid row for scrolling.
                    _scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset + PlayerLowPlateSize;
                    _scrollView.UpdatePosition();
                    _scrollTarget = _uiGrid.GetChild(_uiGrid.transform.childCount - 1);
                }
            }
        }

		private LeaderboardPlate CreateLeaderboardPlate(RankedLeaderboardEntry entry)
		{
            GameObject plateObject = Utils.LoadAndInstantiate(_platePrefab);
            Utils.PlaceUnderAndApplyLayer(plateObject, _uiGrid.transform);

            LeaderboardPlate plate = plateObject.GetComponent<LeaderboardPlate>();
            // The player row is matched by owner id. Both replies have arrived before rows are
            // built, so the player entry is known by then.
            bool isPlayerPlate = entry != null
                && _playerEntry != null
                && entry.ownerId == _playerEntry.ownerId;
            bool rewarded = true; // in case we are not looking at an event, rewards don't matter
            if (_isEvent && _eventType == PVPEventRef.EventType.PVPBracketEvent)
            {
                // Rewarded means the entry reaches the referenced qualification points; for
                // example, with 100 required, a value of 99 marks the row as unrewarded.
                rewarded = entry.value >= Env.play.reference.GetInt("qualification_pvp_bracketed_event_points");
            }
            plate.Init(entry, _scrollView, isPlayerPlate, rewarded);

            if (isPlayerPlate)
            {
                _scrollTarget = plate.transform; 
            }

            _uiGrid.Reposition();
            return plate;
		}
    }
}
