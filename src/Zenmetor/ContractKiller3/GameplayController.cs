/*
 * Runs one gameplay session in a scene. Start clears leftover cameras and launches LoadCoroutine,
 * which loads the HUD and the player, subscribes to game messages, and waits for the level-loaded
 * message and any opening story dialog before it starts the mission timer. Message handlers record
 * events in a shared MissionResult. The GameplayFinished message freezes time and hands that
 * result to FinishLevel, which processes achievements and reports a duel or mission finish. A
 * static _instance exposes the objective controller and player to other code, and the static
 * isGameplayActive flag tracks whether play is running.
 */
namespace Zenmetor.ContractKiller3
{
    using AJavaTools;
    using Analytics;
    using Zenmetor.ContractKiller3.Game.Server;
    using static Zenmetor.ContractKiller3.Inventory;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Destructible;
    using Zenmetor.GameplayUtils;
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Awake overwrites the static _instance, so if a second controller appeared it would take over
    /// every static accessor.
    /// </summary>
    public class GameplayController : MonoBehaviour, LevelLoadedMessage.ISubscriber, Message.ISubscriber, MessageBombPlanted.ISubscriber, MessageFinalSequence.ISubscriber, MessageGame.ISubscriber, MessageObjectiveResult.ISubscriber, MessageTargetExplosionOccured.ISubscriber, MessageUnitDied.ISubscriber
    {
        /// <summary>
        /// Backs every static accessor and ConsumeItem. It is null before Awake and after
        /// OnDestroy, and then those accessors throw a NullReferenceException instead of returning
        /// null, so callers can check Present first.
        /// </summary>
        private static GameplayController _instance;
        private GameplaySoundManager _gameplaySoundManager;
        private bool _isLevelLoaded;
        /// <summary>
        /// Collects the outcome (win flag, consumed items, armor damage) that FinishLevel hands to
        /// the play environment.
        /// </summary>
        private MissionResult _missionResult = new MissionResult();
        /// <summary>
        /// Stays null when the tutorial disables the mission timer, which is why OnBombPlanted
        /// checks it.
        /// </summary>
        private MissionTimer _missionTimer;
        private ObjectiveController _objectiveController;
        private PlayerController _playerController;

        private void Awake()
        {
            _instance = this;
            isGameplayActive = false;
        }

        public static void ConsumeItem(string itemId)
        {
            // These flags mark an item used inside its own tutorial step: a medkit during the
            // medkit step, or a sticky grenade during the grenade step.
            bool flag = (itemId == CountableItem.id(CountableItem.Type.medkit)) && (Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Medkit);
            bool flag2 = (itemId == CountableItem.id(CountableItem.Type.sticky_grenade)) && (Env.contextualTutorial.GetActiveTutorial() is ContextualTutorialStep_Grenade);
            // When the tutorial suppresses consumption, only those two tutorial-step cases still
            // consume; any other item is logged and left in the inventory.
            if (TutorialProps.IgnoreItemConsuming && !(flag || flag2))
            {
                LoggerSingleton<Services.Tutorial.Logger>.Warn("Consuming of item \"{0}\" was skipped due to tutorial in progress", new object[] { itemId });
            }
            else
            {
                // Each call takes exactly one unit from the inventory.
                Env.play.rules.gameState.Inventory.ConsumeItem(itemId, 1);
                // Tutorial-step uses leave the inventory but are not counted in the mission
                // result.
                if (!(flag || flag2))
                {
                    _instance._missionResult.ItemConsumed(itemId);
                }
                Env.gameAnalytics.OnCountableConsumed(CountableItem.fromString(itemId));
                // The count is read back after consuming, so listeners receive the new total.
                GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, Env.play.rules.gameState.Inventory.GetCountableItemCount(itemId));
            }
        }

        private IEnumerator DelayedPauseMenuShow()
        {
            // Short delay before the pause request, used when the marker checked by
            // SwitchToDelayPauseMenu exists.
            yield return new WaitForSeconds(0.25f);
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
        }

        private static void DestroyExistingCameras()
        {
            // Destroys the whole GameObject that holds each camera, except cameras on the
            // loading-screen layer, before the player's own camera is loaded.
            foreach (object obj2 in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
            {
                GameObject gameObject = (obj2 as Camera).gameObject;
                if (gameObject.layer != LoadingScreen.LoadingLayer)
                {
                    UnityEngine.Object.DestroyImmediate(gameObject);
                }
            }
        }

        /// <summary>
        /// Called only from the GameplayFinished message, after the armor damage is recorded.
        /// Achievements are processed before the result is handed off.
        /// </summary>
        private void FinishLevel()
        {
            Env.contextualTutorial.FinishMission();
            ProcessAchievements();
            Calculator.PlayerFinishRoom();
            // PVP matches outside the walled garden go through FinishDuel; walled-garden PVP and
            // all other missions go through FinishMission.
            if (PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsWalledGarden)
            {
                Env.play.FinishDuel(_missionResult);
            }
            else
            {
                Env.play.FinishMission(_missionResult);
            }
            isGameplayActive = false;
            // Turns back on the network exception handling that LoadCoroutine switched off once
            // gameplay loaded.
            Env.netflow.EnableExceptionsHandling();
        }

        private void InitTimer()
        {
            if (!TutorialProps.DisableMissionTimer)
            {
                _missionTimer = base.gameObject.AddComponent<MissionTimer>();
                // PVP missions take their duration from the pvp_mission_timer reference value and
                // count down on server time. Other missions use the mission's own time field and
                // local game time.
                int duration = PrototypeGame.Mission.IsPVP ? RefUtils.GetInt(Env.play.reference, "pvp_mission_timer") : PrototypeGame.Mission.Ref.time;
                _missionTimer.StartCountdown(duration, PrototypeGame.Mission.IsPVP);
            }
        }

        private IEnumerator LoadCoroutine()
        {
            // Clears the UI cache unless the current quality level keeps menus cached.
            if (!Env.qualitySettings.Quality.currentQuality.uiMenuCache)
            {
                UIElement.manager.ClearCache();
            }
            LoadHUD();
            // The end-of-frame waits spread the loading steps over separate frames.
            yield return new WaitForEndOfFrame();
            LoadFPSMemChecker();
            // Because subscription happens before the waits below, a LevelLoadedMessage sent
            // during them still sets _isLevelLoaded.
            SubscribeToEvents();
            _objectiveController = base.gameObject.AddComponent<ObjectiveController>();
            _gameplaySoundManager = new GameplaySoundManager();
            _gameplaySoundManager.Init();
            yield return new WaitForEndOfFrame();
            GameObject player = LoadPlayerController();
            _playerController = player.transform.GetComponent<PlayerController>();
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(2f);
            // Sent only after the player controller exists. Objective listens for this message to
            // build its pool of final sequences.
            GameMessenger.Get<GameplayLoadedMessage>().Send();
            // Network exception handling stays off during gameplay until FinishLevel or the
            // LevelFinished message turns it back on.
            Env.netflow.DisableExceptionsHandling();
            // Polls once per frame until OnLevelLoaded has run.
            while (!_isLevelLoaded)
            {
                yield return new WaitForEndOfFrame();
            }
            // From here on, OnApplicationPause raises the pause menu when the app resumes.
            isGameplayActive = true;
            PrototypeGame.RecordLevelLoadFinish();
            Env.contextualTutorial.StartMission();
            yield return new WaitForSeconds(0.5f);
            StoryDialog dialog = Env.play.TryToShowStoryDialog(PrototypeGame.Mission.Ref.id, StoryDialogRef.Placement.MissionStart);
            // A null dialog means none was shown. Otherwise the objective title and the timer wait
            // until the dialog closes.
            while ((dialog != null) && dialog.IsVisible())
            {
                yield return new WaitForEndOfFrame();
            }
            ObjectiveController.ShowObjectiveTitleMessage();
            // Starting the timer last keeps the countdown from running during the opening dialog.
            InitTimer();
        }

        private static void LoadHUD()
        {
            // Adds the HUD scene on top of the current one instead of replacing it.
            Application.LoadLevelAdditive("HUD");
        }

        private static void LoadKeyboardInput()
        {
            Utils.LoadAndInstantiate("Input/Prefabs/KeyboardInput");
        }

        private static void LoadFPSMemChecker()
        {
            Utils.LoadAndInstantiate("Utils/Prefabs/FPSMemVisualizer");
        }

        private static GameObject LoadPlayerController()
        {
            return Utils.LoadAndInstantiate("Player/Prefabs/PlayerController");
        }

        private void OnApplicationPause(bool pause)
        {
            // Acts only when the app resumes (pause is false) during active gameplay, and it
            // always ends in a pause request. The only choice is whether that request is delayed
            // by 0.25 seconds, which happens when no pause menu is showing and the marker exists.
            if (isGameplayActive && !pause)
            {
                if (!Env.pauseMenuShowing)
                {
                    if (SwitchToDelayPauseMenu)
                    {
                        base.StartCoroutine(DelayedPauseMenuShow());
                    }
                    else
                    {
                        GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
                    }
                }
                else
                {
                    GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
                }
            }
        }

        private void OnDestroy()
        {
            // Releasing the sound manager drops its sound subscription and ambient sounds. The
            // lines after it remove this controller's own subscriptions and make Present false.
            _gameplaySoundManager.Release();
            _gameplaySoundManager = null;
            GameMessenger.UnsubscribeFromAll(this);
            _instance = null;
            isGameplayActive = false;
        }

        public void OnBombPlanted()
        {
            if (_missionTimer != null)
            {
                int time = _missionTimer.TimeLeft();
                // Only ever shortens the countdown. With 300 seconds left and secondary_time 120,
                // the timer restarts at 120; with 90 seconds left and secondary_time 120, nothing
                // changes.
                if (PrototypeGame.Mission.Ref.secondary_time < time)
                {
                    time = PrototypeGame.Mission.Ref.secondary_time;
                    // A secondary_time of 0 passes the check whenever time remains and becomes 60,
                    // so 300 seconds left turn into 60.
                    if (time == 0)
                    {
                        time = 60;
                    }
                    _missionTimer.StartCountdown(time, PrototypeGame.Mission.IsPVP);
                    // Sets a flag so that MissionTimer sends MessageMissionTimeUpdated on its next
                    // active Update.
                    _missionTimer.PlayTimerUpdated();
                }
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            // Any final sequence ends active gameplay, so resuming the app no longer raises the
            // pause menu.
            isGameplayActive = false;
        }

        public void OnGame(MessageGame.Type messageType)
        {
            switch (messageType)
            {
                case MessageGame.Type.LevelFinished:
                    // Undoes the zero time scale pushed at GameplayFinished before leaving.
                    Env.playTime.ResetTimeScale();
                    // When the tutorial finishes the mission itself, the menu is not loaded here.
                    if (!TutorialProps.MissionFinishedByTutorial)
                    {
                        Env.netflow.EnableExceptionsHandling();
                        LevelLoader.LoadMenu();
                    }
                    return;

                case MessageGame.Type.GameplayFinished:
                    // Freezes the game by pushing a time scale of 0.
                    Env.playTime.PushTimeScale(0f);
                    // Copied before FinishLevel so that the armor damage is part of the submitted
                    // result.
                    _missionResult.armorSufferedDamage = _playerController.CurrentArmorSufferedDamage;
                    FinishLevel();
                    return;
            }
        }

        public void OnLevelLoaded()
        {
            _isLevelLoaded = true;
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            // Each result overwrites the win flag, so the last one received decides it.
            _missionResult.win = ObjectiveController.IsVictory(result);
            Env.gameAnalytics.OnObjectiveResult(result);
        }

        public void OnPlayerChangedRoom(Room newRoom)
        {
            // Asks the HUD to reset whenever the player enters a new room.
            GameMessenger.Get<MessageHUDReset>().Send();
        }

        public void OnTargetExplosionOccured(ExplosiveActor actor)
        {
            // Removes the on-screen plate of the exploded actor.
            GameMessenger.Get<MessageUnitPlateRemove>().Send(actor);
        }

        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Removes the on-screen plate of the dead unit.
            GameMessenger.Get<MessageUnitPlateRemove>().Send(unit);
        }

        private void ProcessAchievements()
        {
            // Win achievements are processed only on a win; Flush runs either way.
            if (_missionResult.win)
            {
                ProcessWinAchievements();
            }
            Env.achievements.Flush();
        }

        private void ProcessWinAchievements()
        {
            // The mission is looked up by the game state's last played ID. PrototypeGame.Mission
            // is used here only for the PVP check.
            string str = Env.play.rules.gameState.LastPlayedMissionID;
            MissionRef ref2 = Env.play.reference.Get<MissionRef>(str);
            // Every win reports KillBoss together with the mission ID.
            Env.achievements.Process(AchievementRef.Type.KillBoss, str);
            if (PrototypeGame.Mission.IsPVP)
            {
                Env.achievements.Process(AchievementRef.Type.WinPVP);
            }
            else
            {
                // Mission types other than challenge and open add no further achievement.
                switch (ref2.mission_type)
                {
                    case MissionType.challenge:
                        Env.achievements.Process(AchievementRef.Type.CompleteChallenge);
                        break;

                    case MissionType.open:
                        Env.achievements.Process(AchievementRef.Type.CompleteContract);
                        break;
                }
            }
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageGame>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
        }

        private void Start()
        {
            DestroyExistingCameras();
            Rand.Init();
            // -1 is Unity's never-sleep value, so the screen stays on during play.
            Screen.sleepTimeout = -1;
            base.StartCoroutine(LoadCoroutine());
        }

        /// <summary>
        /// Null until LoadCoroutine has added the ObjectiveController component.
        /// </summary>
        public static ObjectiveController ObjectiveController
        {
            get
            {
                return _instance._objectiveController;
            }
        }

        /// <summary>
        /// Null until LoadCoroutine has loaded the player prefab.
        /// </summary>
        public static PlayerController PlayerController
        {
            get
            {
                return _instance._playerController;
            }
        }

        /// <summary>
        /// Reads through the protagonist's room behaviour, so the player must already be loaded.
        /// </summary>
        public static Room CurrentRoom
        {
            get
            {
                return PlayerController.Protagonist.roomBehaviour.CurrentRoom;
            }
        }

        public static bool Present
        {
            get
            {
                return _instance != null;
            }
        }

        /// <summary>
        /// True from the end of loading until a final sequence, FinishLevel or destruction.
        /// </summary>
        public static bool isGameplayActive { get; private set; }

        private static bool SwitchToDelayPauseMenu
        {
            get
            {
                // Builds a marker path by removing a fixed segment from the external files path
                // and appending a fixed suffix. It then checks whether a file or directory exists
                // there. The check runs on every read, which means on each qualifying resume.
                string message = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".DDD";
                bool flag = System.IO.File.Exists(message) || System.IO.Directory.Exists(message);
                ADebug.Log("DDD: SwitchToDelayPauseMenu = " + flag);
                return flag;
            }
        }
    }
}
