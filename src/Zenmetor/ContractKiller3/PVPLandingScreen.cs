/*
 * Shows the PvP landing screen, which displays either a general leaderboard or one or two event
 * panels, depending on which events report themselves active. InitPanels runs on every activation,
 * and again through the nickname dialog when the player has not changed their nickname. It clears
 * both event flags, shows the leaderboard and gives each event panel a callback. Those callbacks
 * record the panel's state and call UpdateTabs, which uses the two flags to decide which of the
 * leaderboard, win-streak block, tab switch and event panels are visible.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PVPLandingScreen : BaseScreen
    {
        public PVPPanel CommonPanel;
        public PVPEventPanel GlobalEventPanel;
        public PVPEventPanel BracketedEventPanel;
        public NGUIControlsLibrary.TabControl Switch;
        public NGUIControlsLibrary.TabButton GlobalEventTab;
        public NGUIControlsLibrary.TabButton BracketedEventTab;
        public LeaderboardsPage Leaderboards;
        public UIScrollView LeaderboardsScrollView;
        public UIGrid LeaderboardsUIGrid;
        public GameObject PlayerWinStreakBlock;
        public LabelLocalization debugInfo;

        /// <summary>
        /// Last activity state reported by each event panel's callback; UpdateTabs reads both, and
        /// InitPanels clears them.
        /// </summary>
        private bool _globalEventEnabled;
        private bool _bracketedEventEnabled;

        public override string TopPanelTitle
        {
            get
            {
                return "LID_PVP_LANDING_SCREEN_TITLE";
            }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get
            {
                return BottomBoard.Category.PVP;
            }
        }

        private void Start()
        {
            // Only a player who has not changed their nickname gets the dialog, and InitPanels is
            // its callback on top of the call from OnActivate.
            if (!Env.play.rules.gameState.nicknameChanged)
            {
                NicknameDialog.Create(base.gameObject, new System.Action(InitPanels));
            }
        }

        protected override void OnActivate()
        {
            // Panels are initialised before their OnActivate, so each event panel already has its
            // leaderboard size, event type and callback.
            InitPanels();

            GlobalEventPanel.OnActivate();
            BracketedEventPanel.OnActivate();

            Env.play.TryToShowCVAOffer();
        }

        protected override void OnDeactivate()
        {
            GlobalEventPanel.OnDeactivate();
            BracketedEventPanel.OnDeactivate();
        }

        private void OnGlobalEventActivityChanged(bool panelEnabled)
        {
            _globalEventEnabled = panelEnabled;
            // A change in the global event passes the bracketed tab as the one to select when both
            // events are enabled; the bracketed callback does the reverse.
            UpdateTabs(BracketedEventTab);
            UpdateDebugInfoForEvent();
        }

        private void OnBracketedEventActivityChanged(bool panelEnabled)
        {
            _bracketedEventEnabled = panelEnabled;
            UpdateTabs(GlobalEventTab);
            UpdateDebugInfoForEvent();
        }

        public void OnGlobalEventSelected()
        {
            GlobalEventPanel.gameObject.SetActive(true);
            BracketedEventPanel.gameObject.SetActive(false);
            UpdateDebugInfoForEvent();
        }

        public void OnBracketedEventSelected()
        {
            GlobalEventPanel.gameObject.SetActive(false);
            BracketedEventPanel.gameObject.SetActive(true);
            UpdateDebugInfoForEvent();
        }

        private void UpdateDebugInfoForEvent()
        {
        }

        /// <summary>
        /// Visibility follows the two flags: with neither, only the leaderboard; with one, the
        /// win-streak block and that event's panel; with both, the win-streak block and the switch,
        /// whose selection is reset and moved to desiredTab. For example, global true and bracketed
        /// false hides the leaderboard and the switch and shows only the global panel.
        /// </summary>
        private void UpdateTabs(NGUIControlsLibrary.TabButton desiredTab)
        {
            bool globalAndBracketedEventAreEnabled = _globalEventEnabled && _bracketedEventEnabled;

            Leaderboards.gameObject.SetActive(!_globalEventEnabled && !_bracketedEventEnabled);
            PlayerWinStreakBlock.SetActive(_globalEventEnabled || _bracketedEventEnabled);
            Switch.gameObject.SetActive(globalAndBracketedEventAreEnabled);

            if (globalAndBracketedEventAreEnabled)
            {
                Switch.ResetSelection(false);
                Switch.SelectItem(desiredTab, false);
            }
            else
            {
                GlobalEventPanel.gameObject.SetActive(_globalEventEnabled);
                BracketedEventPanel.gameObject.SetActive(_bracketedEventEnabled);
            }
        }

        private void InitPanels()
        {
            debugInfo.gameObject.SetActive(false);

            CommonPanel.Init();
            // Both flags are cleared, the leaderboard shown and the streak block hidden, which
            // matches what UpdateTabs gives with neither event enabled, before the event panels
            // receive their callbacks.
            _globalEventEnabled = false;
            _bracketedEventEnabled = false;
            Switch.SelectItem(null, false);

            // Each event panel gets its own maximum leaderboard entry count from reference data.
            int pvpEventLeaderboardsMaxCount = Model.RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event");
            int pvpEventLeaderboardsMaxCountBracketed = Model.RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event_bracketed");

            Leaderboards.Init(Env.play.GetLeaderboardName(), "GUI/Menu/Prefabs/PVPEventLeaderboardPlate", Env.staticData.MaxPlayersInLeaderboard, LeaderboardsScrollView, LeaderboardsUIGrid, LeaderboardsScrollView.GetComponent<UIPanel>().bottomAnchor.absolute);
            Leaderboards.gameObject.SetActive(true);
            PlayerWinStreakBlock.SetActive(false);

            GlobalEventPanel.Init(pvpEventLeaderboardsMaxCount, Model.PVPEventRef.EventType.PVPEvent, OnGlobalEventActivityChanged);
            BracketedEventPanel.Init(pvpEventLeaderboardsMaxCountBracketed, Model.PVPEventRef.EventType.PVPBracketEvent, OnBracketedEventActivityChanged);
        }
    }
}
