/*
 * Tracks which regular and bracket PVP events are running by matching the event names in player
 * data against leaderboard info downloaded from the server. It then offers lookups for the running
 * events and a once-per-second countdown. Update calls SyncIfNeeded every frame without forcing,
 * so an automatic sync happens only after UpdateCurrentEvents has seen a named event past its end.
 * Once a second Update rebuilds _currentEvents and raises OnNewSecond for both event types.
 * UpdateLeaderboards takes the server list, rebuilds current events, broadcasts
 * MessageLeaderboardsUpdated, clears the syncing flag and starts Calculator tracking for events
 * that were not active before. _currentEvents stays null when offline, during the tutorial, with
 * no event names, or before the first download.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using Analytics;

namespace Services
{
    public class Leaderboards : Service
    {
		/// <summary>
		/// Raised once a second per event type, with the remaining time or null when that type has
		/// no running event.
		/// </summary>
		public Action<TimeSpan?, PVPEventRef.EventType> OnNewSecond;
        /// <summary>
        /// Last list from the server; null until UpdateLeaderboards first runs, and while null no
        /// event can become current.
        /// </summary>
        private List<LeaderboardInfo> _activeLeaderboards;
        private MessageLeaderboardsUpdated _message;

        public Leaderboards()
        {
        }

        /// <summary>
        /// Set when a sync request goes out and cleared in UpdateLeaderboards; while it is set,
        /// SyncIfNeeded completes at once without syncing.
        /// </summary>
        private bool _syncingInProcess;

        /// <summary>
        /// The timer is created here, so StartUp must run before Update.
        /// </summary>
        public override void StartUp()
        {
            _message = GameMessenger.Get<MessageLeaderboardsUpdated>();
            _syncingInProcess = false;
            _timerDoRarely = new DoRarely();
            _timerDoRarely.Reset();
            base.StartUp();
        }

        public override void Update()
        {
            SyncIfNeeded(null, false);

            // The else branch also rebuilds on the frame the tutorial ends (InProgress turns from
            // true to false), so events show up without waiting for the next one-second tick.
            if (_timerDoRarely.DoEvery(1f) && _currentEvents != null)
            {
                UpdateCurrentEvents();
                LangUtils.InvokeEvent<TimeSpan?, PVPEventRef.EventType>(OnNewSecond, GetCurrentEventRemainingTime(PVPEventRef.EventType.PVPEvent), PVPEventRef.EventType.PVPEvent);
                LangUtils.InvokeEvent<TimeSpan?, PVPEventRef.EventType>(OnNewSecond, GetCurrentEventRemainingTime(PVPEventRef.EventType.PVPBracketEvent), PVPEventRef.EventType.PVPBracketEvent);
            }
            else if (!TutorialProps.InProgress && _tutorialWasActive != TutorialProps.InProgress)
            {
                UpdateCurrentEvents();
            }

            _tutorialWasActive = TutorialProps.InProgress;

            base.Update();
        }

        /// <summary>
        /// onComplete is always invoked: immediately on every early path, or after
        /// UpdateLeaderboards on the sync path.
        /// </summary>
        public void SyncIfNeeded(Action onComplete, bool forced)
        {
            DateTime lastSyncDate = Env.play.rules.gameState.PlayerData.LastLeaderboardSync;
            // Forced calls are throttled too. For example, 30 seconds after LastLeaderboardSync
            // this returns without syncing, and only from the one-minute mark can a sync start.
            if (_syncingInProcess ||
                Env.serverTime.UtcNow < lastSyncDate.AddMinutes(1))
            {
                LangUtils.InvokeEvent(onComplete);
                return;
            }

            if (forced || _eventJustFinished)
            {
                // do sync leaderboards
                SyncLeaderboards(onComplete);
            }
            else
                LangUtils.InvokeEvent(onComplete);
        }

        public void UpdateLeaderboards(List<LeaderboardInfo> activeLeaderboards)
        {
            // Reports the lifetime win points to the Android game services leaderboard on every
            // update.
            ASocial_Wrapper.Instance.AndroidGameServices.UpdateLeaderboardProgress("CONTRACTKILLER3_BOARD_LIFETIME", Env.play.rules.gameState.pvpWinPoints);

            // Snapshot of the events active before this update, used below to tell which events
            // are new.
            List<LeaderboardInfo> alreadyActiveEvents = new List<LeaderboardInfo>();
            if (_currentEvents != null)
                alreadyActiveEvents = _currentEvents.Values.ToList();

            // Cleared before the rebuild, which sets it again if a named event is still past its
            // end.
            _eventJustFinished = false;
            _activeLeaderboards = activeLeaderboards;
            UpdateCurrentEvents();
            _message.Send();
            _syncingInProcess = false;

            if (_currentEvents != null)
            {
                foreach (LeaderboardInfo l in _currentEvents.Values)
                {
                    // An event counts as newly started when Contains does not find it in the
                    // snapshot.
                    if (!alreadyActiveEvents.Contains(l))
                        Calculator.StartPVPEvent(l.leaderboard,l.start);
                }
            }
        }
		
        public TimeSpan? GetCurrentEventRemainingTime(PVPEventRef.EventType evtType)
        {
            if (_currentEvents != null && _currentEvents.ContainsKey(evtType))
            {
                // For example, an end 5 minutes ahead gives 00:05:00. Once the end has passed, the
                // result is null rather than a negative span.
                TimeSpan timeToEnd = _currentEvents[evtType].end - Env.serverTime.UtcNow;
                if (timeToEnd > TimeSpan.Zero)
                    return timeToEnd;
            }
            return null;
        }

        public string GetCurrentEventTelbeToName(PVPEventRef.EventType evtType)
        {
            if (_currentEvents != null && _currentEvents.ContainsKey(evtType))
            {
                // Bracket events report the bracket name stored in player data rather than the
                // leaderboard's name.
                return evtType != PVPEventRef.EventType.PVPBracketEvent ? _currentEvents[evtType].leaderboardTelbeToName : Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName;
            }
            return null;
        }

        public string GetCurrentEventId(PVPEventRef.EventType evtType)
        {
            if (_currentEvents != null && _currentEvents.ContainsKey(evtType))
            {
                return _currentEvents[evtType].leaderboard;
            }
            return null;
        }
		
        public PVPEventRef GetCurrentEventRef(PVPEventRef.EventType evtType)
        {
            if (_currentEvents != null && _currentEvents.ContainsKey(evtType))
            {
                return Env.play.reference.Get<PVPEventRef>(_currentEvents[evtType].leaderboard);
            }
			return null;
        }

        public PVPEventBracketRef GetCurrentEventBracketRef(PVPEventRef.EventType evtType)
        {
            if (_currentEvents != null && _currentEvents.ContainsKey(evtType))
            {
                // Only the bracket type has a bracket ref. It comes from the id in player data,
                // and the regular type always yields null.
                if (evtType == PVPEventRef.EventType.PVPBracketEvent)
                {
                    return Env.play.reference.Get<PVPEventBracketRef>(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId);
                }
            }
            return null;
        }

        public List<PVPEventRef> GetCurrentEventsRefs()
        {
			List<PVPEventRef> result = new List<PVPEventRef>();
            if (_currentEvents != null)
            {
                foreach (LeaderboardInfo l in _currentEvents.Values)
                {
                    PVPEventRef eventRef = Env.play.reference.Get<PVPEventRef>(l.leaderboard);
                    // Leaderboards without a matching PVPEventRef in reference data are left out.
                    if (eventRef != null)
                        result.Add(eventRef);
                }
            }
			return result;
        }

        void SyncLeaderboards(Action onComplete)
        {
            // Wraps the caller's callback so the fetched list is applied through
            // UpdateLeaderboards before the caller hears completion.
            SyncLeaderboards((List<LeaderboardInfo> l) => { UpdateLeaderboards(l); LangUtils.InvokeEvent(onComplete); });
        }

        void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete)
        {
            _syncingInProcess = true;
            Env.play.SyncLeaderboards(onComplete);
        }

        void UpdateCurrentEvents()
        {
            // Reset first, so every early return below leaves no current events.
            _currentEvents = null;

            if (!Env.props.Online)
            {
                return;
            }

            if (TutorialProps.InProgress)
            {
                return;
            }

            Dictionary<PVPEventRef.EventType, string> currentEventNames = GetCurrentEventsNames();

            if (currentEventNames.Count == 0)
            {
                return;
            }

            if (_activeLeaderboards == null)
            {
                // If we're here then we need to download leaderboards first to get info about current event.
                return;
            }

            foreach (KeyValuePair<PVPEventRef.EventType, string> eventName in currentEventNames)
            {
                LeaderboardInfo leaderboardInfo = _activeLeaderboards.Find(l => l.leaderboard == eventName.Value);
                // A name with no matching server leaderboard is skipped, and its type stays absent
                // from _currentEvents.
                if (leaderboardInfo == null)
                {
                    continue;
                }

                // An ended event is not added, and the flag makes the next SyncIfNeeded fetch
                // fresh leaderboards.
                if (leaderboardInfo.end < Env.serverTime.UtcNow)
                {
                    // event is already passed
                    _eventJustFinished = true;
                }
                else
                {
                    if (_currentEvents == null)
                        _currentEvents = new Dictionary<PVPEventRef.EventType, LeaderboardInfo>();
                    // Each type appears at most once in currentEventNames, so Add cannot meet a
                    // duplicate key.
                    _currentEvents.Add(eventName.Key, leaderboardInfo);
                }
            }
        }

        Dictionary<PVPEventRef.EventType, string> GetCurrentEventsNames()
        {
            Dictionary<PVPEventRef.EventType, string> resut = new Dictionary<PVPEventRef.EventType, string>();

            // Null or empty names in player data mean no event of that type is expected.
            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName))
            {
                resut.Add(PVPEventRef.EventType.PVPEvent, Env.play.rules.gameState.PlayerData.CurrentEventName);
            }

            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventName))
            {
                resut.Add(PVPEventRef.EventType.PVPBracketEvent, Env.play.rules.gameState.PlayerData.CurrentBracketEventName);
            }

            return resut;
        }

        private Dictionary<PVPEventRef.EventType, LeaderboardInfo> _currentEvents;
        private DoRarely _timerDoRarely;
        private bool _tutorialWasActive;
        private bool _eventJustFinished;
    }
}
