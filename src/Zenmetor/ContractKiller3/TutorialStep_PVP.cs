/*
 * These steps walk the player into PvP. Focus first goes on the bottom-board PvP button until the
 * PvP landing screen opens. Then the find-match element is focused until the matchup screen opens.
 * After that the match is played while the step tracks level load, HUD start and unit deaths.
 * Last, a story dialog must be closed. The waiting steps learn about screens through the static
 * BaseScreen.OnScreenOpened event. They disable tutorial colliders and hand back the stored state
 * in OnFinish. Event handlers added in OnStart are removed in OnFinish.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_PVP_WaitForLanding : TutorialStep
    {
        protected override void OnPrepare()
        {
            // Colliders are disabled in OnPrepare, before OnStart, and the returned state object
            // is kept so OnFinish can restore it.
            _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnStart()
        {
            ScreensManager.Instance.BottomBoard.UpdateLocks();
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.PVP, true);
            // The arrow is placed on the next frame, presumably after the button focus and lock
            // update have laid out the widget.
            DelayedCall.ExecuteOnNextFrame(() => {
                hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.PVP));
            });
            _pvpLandingOpened = false;
            // Completion depends on this subscription. Only a PVPLandingScreen opened after this
            // point sets the flag.
            BaseScreen.OnScreenOpened += OnScreenOpened;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_PVP);
            TutorialColliders.Restore(_storedCollidersState);
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.PVP, false);
            // Removing the handler matters because the event is static and would otherwise keep
            // calling this step.
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _pvpLandingOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            if (screen is PVPLandingScreen)
                _pvpLandingOpened = true;
        }

        private bool _pvpLandingOpened;
        private object _storedCollidersState;
    }

    public class TutorialStep_PVP_WaitForMatch : TutorialStep
    {
        protected override void OnStart()
        {
            // Here colliders are disabled in OnStart rather than OnPrepare.
            _storedCollidersState = TutorialColliders.Disable();
            _pvpMatchupOpened = false;
            // The flag is reset before the screen-opened handler is attached, so a matchup screen
            // opened later always counts.
            BaseScreen.OnScreenOpened += OnScreenOpened;

            ShowAndUnlock(TutorialElements.ItemType.FindMatch);
            hud.Focus.FocusOn(TutorialElements.ItemType.FindMatch);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.FindMatch), UIWidget.Pivot.TopLeft);

            StoryDialog.Create("LID_STORY_FIND_MATCH_TITLE", "LID_STORY_FIND_MATCH_TEXT");
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_PVP_FIND_OPPONENT);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override bool IsComplete()
        {
            return _pvpMatchupOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            // Only a PVPMatchupScreen opening completes the step. Any other screen is ignored.
            if (screen is PVPMatchupScreen)
                _pvpMatchupOpened = true;
        }

        private bool _pvpMatchupOpened;
        private object _storedCollidersState;
    }

    /// <summary>
    /// Plays the PvP match. Each of the two one-shot subscriptions removes itself inside its
    /// handler, so the HUD setup and the start dialog happen at most once. Both are removed again
    /// in OnFinish in case they never fired.
    /// </summary>
    public class TutorialStep_PVP_WaitForMissionFinish : TutorialStep_WaitForLevelFinished, LevelLoadedMessage.ISubscriber, TutorialHUDStartedMessage.ISubscriber
    {
        protected override void OnStart()
        {
            base.OnStart();
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
            base.OnFinish();
        }

        /// <summary>
        /// Runs when the tutorial HUD starts. It shows the HUD without consumables, then
        /// unsubscribes so later HUD restarts are left alone.
        /// </summary>
        public void OnTutorialHUDStarted(TutorialHUD thud)
        {
            ShowAll();
            HideConsumables();
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
        }

        public void OnLevelLoaded()
        {
            // On level load it reports the PvP start and shows the kill-all story dialog, then
            // stops listening.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TPVP_START);
            StoryDialog.Create("LID_STORY_PVP_KILL_ALL_TITLE", "LID_STORY_PVP_KILL_ALL_TEXT");
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
        }

        protected override void OnUnitDied()
        {
            _enemiesKilled++;
        }

        protected override void OnGameplayFinished()
        {
            // When gameplay ends, the tutorial progress is marked Complete.
            Env.play.SetTutorialStep(Game.Server.TutorialData.Step.Complete);
        }

        protected override void OnResultDialogClosed()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TPVP_FINISH);
        }

        private int _enemiesKilled;
    }

    /// <summary>
    /// Landing-screen step built with the Interim tutorial step. It completes only after the PvP
    /// finish story dialog is closed.
    /// </summary>
    public class TutorialStep_PVP_Finish : TutorialStep_LandingScreen
    {
        protected override bool IsComplete()
        {
            return _storyWindowClosed;
        }

        protected override void OnScreenStarted()
        {
            base.OnScreenStarted();
            // The close action sets the flag, so the step stays open for as long as the dialog is
            // shown.
            StoryDialog.Create("LID_STORY_PVP_FINISH_TITLE", "LID_STORY_PVP_FINISH_TEXT").SetOnCloseAction
            (
                () =>
                {
                    _storyWindowClosed = true;
                }
            );
        }

        public TutorialStep_PVP_Finish() : base(Game.Server.TutorialData.Step.Interim)
        {
            _storyWindowClosed = false;
        }

        private bool _storyWindowClosed;
    }

    /// <summary>
    /// Landing-screen step for the PvP tutorial step that disables colliders from prepare until
    /// finish.
    /// </summary>
    public class TutorialStep_PVP_Map : TutorialStep_LandingScreen
    {
    	public TutorialStep_PVP_Map() : base(Game.Server.TutorialData.Step.PVP) {}
        
        /// <summary>
        /// Returning true presumably lets the base step skip this one when another screen is
        /// showing.
        /// </summary>
        protected override bool IgnoreIfOnAnotherScreen { get { return true; } }
        
    	protected override void OnPrepare()
    	{
    		base.OnPrepare();
            _storedCollidersState = TutorialColliders.Disable();
    	}

    	protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
    		// Colliders are restored before the base finish logic runs.
    		base.OnFinish();
    	}
    	
    	private object _storedCollidersState;
    }
}
