/*
 * Holds the game's shared services and session flags as static state and drives boot as a chain of
 * callbacks. Startup creates the core services, then StartUpdateFlow runs the init operation and
 * StartDCPUpdate loads configs. StartGameloadFlow starts the game services and LoadPlayState
 * fetches the save. OnStateLoaded applies it, and PrepareToStartGameplay loads resources before
 * StartGamePlay opens the tutorial or menu. Every service is created through StartupService and
 * kept in one list that Update, OnApplicationPause and DrawUnityGUI forward to. EnvFlags bits
 * record progress through these stages and gate later calls; Restart and SoftRestart clear them
 * and re-enter the chain at different points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Services;

public static class Env
{
    /// <summary>
    /// True only when the loaded properties allow online play and the platform reports a
    /// mobile-data or Wi-Fi connection; any other status gives false. It reads Env.props, so it
    /// needs Startup to have loaded them first.
    /// </summary>
    public static bool Online
    {
        get
        {
            if (!Env.props.Online)
            {
                return false;
            }
            switch (Zenmetor.Platform.Networking.connectionStatus)
            {
                case Zenmetor.Platform.Networking.InternetConnectionStatus.WWAN:
                case Zenmetor.Platform.Networking.InternetConnectionStatus.WiFi:
                    return true;
                default:
                    return false;
            }
        }
    }
    /// <summary>
    /// Restart sets this to an empty string.
    /// </summary>
    public static string version;
    public static Services.Events events;
    public static Services.QualitySettingsService qualitySettings;
    /// <summary>
    /// Created when the class loads, so Startup can test EnvRunning before anything else exists.
    /// </summary>
    public static FlagsWrapper<EnvFlags> flags = new FlagsWrapper<EnvFlags>();
    public static GameProperties props;
    public static Services.Play play;
    public static Services.Overrides overrides;
    public static Services.TelbeTo telbeto;
    public static Services.CGS cgs;
    public static Services.IAPs iaps;
    public static Services.Netflow netflow;
    public static Assets.Scripts.Services.Network.SessionWriter sessionWriter;
    public static Services.RealTime realTime;
    public static Services.ServerTime serverTime;
    public static Services.RateMe rateMe;
    public static Services.PlayTime playTime;
    public static Services.AutoRestarter autoRestarter;
    public static Services.Mail mail;
    public static Services.MailDispatcher mailDispatcher;
    public static Services.Watchdog watchdog;
    public static Services.LocalWatchdog localWatchdog;
    public static Services.NetworkWatchdog networkWatchdog;
    public static Services.Energy energy;
    public static Services.SupplyCollector supplyCollector;
    public static Services.Offers offers;
    public static Services.Leaderboards leaderboards;
    public static Services.Tutorial tutorial;
    public static Services.ContextualTutorial contextualTutorial;
    public static Services.DroneTutorial droneTutorial;
    public static Services.Player player;
    public static Services.Compatibility compatibility;
    /// <summary>
    /// Filled from the environment result in ProcessEnviromentConfig and from the session
    /// response's build tag in LoadPlayState.
    /// </summary>
    public static IDs ids = new IDs();
    public static string ab_group = "Unresolved";
    public static bool? canAvoidMaintenance = default(bool?);
    public static Services.GameAnalytics gameAnalytics;
    public static Services.AdX adx;
    public static Services.Nanigans nanigans;
    public static Services.Playhaven playhaven;
    public static Services.VideoAds videoAds;
    public static Services.TrialPay trialPay;
    public static Services.ChartBoost chartBoost;
    public static Services.Notifications notifications;
    public static Services.StaticData staticData;
    public static Services.Achievements achievements;
    public static Services.HelpShift helpShift;
    public static Services.DeepLinking deepLinking;
    public static Services.DLCFlow dlc;
    public static bool isBankOpen;
    public static bool isSidePanel;
    public static bool isPause;
    public static bool pauseMenuShowing;
    public static bool pauseAction;
    public static bool isContinue;
    public static bool isBattleLog;
    public static bool isOfferWallClosed;
    public static bool isTutorialText;
    public static bool isVIPText;
    public static bool pvpLockedByThrottle;
    /// <summary>
    /// Other code sets this to ask for a soft restart. Update clears it and runs SoftRestart on the
    /// next frame, even while EnvRunning is clear.
    /// </summary>
    public static bool shouldSoftRestart;
    public static bool refreshBank;
    public static bool skipGWalletBalance;
    public static bool isCVA;
    public static Dictionary<string, ReceiptReceivedEventArgs> androidreceipt;
    public static bool LoadingScreenText;
    /// <summary>
    /// Holds the item waiting for confirmation in ShowTStoreConfirmation; Startup sets it back to
    /// null.
    /// </summary>
    public static IAPRef iapRef;
    /// <summary>
    /// Both sequences belong to the latest SoftRestart. A new SoftRestart terminates both before
    /// building fresh ones, so an old timeout cannot raise an error for an attempt that was
    /// replaced.
    /// </summary>
    private static GameAction _timeoutSequence;
    private static GameAction _connectSequence;
    /// <summary>
    /// Registry of running services in start order. StartupService adds to it, ShutdownService
    /// removes from it, and the per-frame methods iterate over a copy.
    /// </summary>
    private static List<Service> services = new List<Service>();
    /// <summary>
    /// Invoked once per Update, after every service has updated.
    /// </summary>
    public static Action OnUpdate;
    public static void Startup()
    {
        LoadingLogger.Info("Env.Startup");
        // Shared cache folder on external storage. On the first launch of the installed version,
        // weapon-pack subfolders in it are deleted before any service is started.
        string dist = AJavaTools.GameInfo.GetExternalFilesPath() + "/UnityCache/Shared/";
        Debug.Log("dist " + dist);
        if (AJavaTools.Util.IsFirstLaunchThisVersion())
        {
            DeleteWeaponPack(dist);
        }
        // Caps rendering at 60 fps. The sleep timeout of -1 is Unity's value for never dimming the
        // screen.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = -1;
        // Properties are reloaded on every call, even when the guard below returns because the
        // environment is already running.
        Env.props = GameProperties.Load();

        if (Env.flags.Has(EnvFlags.EnvRunning))
        {
            return;
        }
        Env.flags.Set(EnvFlags.EnvRunning);
        // An offline build uses the offline proxies, skips DCP, saves progression locally and
        // starts with GameplayRunning set; OnStateLoaded clears that flag later.
        if (!Env.props.Online)
        {
            Env.flags.Set(EnvFlags.UsesOfflineProxy);
            Env.flags.Set(EnvFlags.SkipDCP);
            Env.flags.Set(EnvFlags.SaveProgressionInOfflineBuild);
            Env.flags.Set(EnvFlags.GameplayRunning);
        }
        // Compatibility is checked before any other service starts. On failure the dialog is shown
        // and EnvRunning is cleared again, so the per-frame methods stay idle and nothing else is
        // started.
        Env.compatibility = Env.StartupService<Compatibility>();
        if (!Env.compatibility.CheckDeviceCompatibility())
        {
            StandardDialog.Create(Strings.GetString("DEVICE NOT SUPPORTED"), Strings.GetString("THE IPOD TOUCH (4TH GENERATION) IS NOT SUPPORTED AT THIS TIME, DUE TO MEMORY REQUIREMENTS.\n\nPLEASE REFER TO THE APPSTORE PAGE FOR MORE INFO."));
            Env.flags.Reset(EnvFlags.EnvRunning);
            return;
        }
        // Each StartupService call registers and starts one instance, and it throws if that type
        // is already registered.
        Env.qualitySettings = Env.StartupService<QualitySettingsService>();
        Env.networkWatchdog = Env.StartupService<NetworkWatchdog>();
        Env.localWatchdog = Env.StartupService<LocalWatchdog>();
        Env.netflow = Env.StartupService<Netflow>();
        // UsesOfflineProxy, set above only for offline builds, picks the offline variants of
        // telbeto and cgs.
        Env.telbeto = (!Env.flags.Has(EnvFlags.UsesOfflineProxy)) ? Env.StartupService<TelbeTo>() : Env.StartupService<TelbeToOffline>();
        Env.cgs = ((!Env.flags.Has(EnvFlags.UsesOfflineProxy)) ? Env.StartupService<CGS>() : Env.StartupService<CGSOffline>());
        Env.sessionWriter = Env.StartupService<Assets.Scripts.Services.Network.SessionWriter>();
        Env.play = Env.StartupService<Play>();
        Env.realTime = Env.StartupService<Services.RealTime>();
        Env.serverTime = Env.StartupService<ServerTime>();
        Env.overrides = Env.StartupService<Overrides>();
        Env.events = Env.StartupService<Events>();
        Env.dlc = Env.StartupService<DLCFlow>();
        Env.gameAnalytics = Env.StartupService<GameAnalytics>();
        Env.deepLinking = Env.StartupService<DeepLinking>();
        // Reached only on a start that passed the EnvRunning guard. It restores UI and purchase
        // state to default values and gives a new empty receipt dictionary.
        Env.isBankOpen = false;
        Env.isSidePanel = false;
        Env.isPause = false;
        Env.pauseMenuShowing = false;
        Env.pauseAction = false;
        Env.isContinue = false;
        Env.isBattleLog = false;
        Env.isOfferWallClosed = false;
        Env.isTutorialText = false;
        Env.isVIPText = false;
        Env.refreshBank = false;
        Env.skipGWalletBalance = false;
        Env.isCVA = false;
        Env.androidreceipt = new Dictionary<string, ReceiptReceivedEventArgs>();
        Env.LoadingScreenText = false;
        Env.iapRef = null;
        SysInfoLogger.LogSysInfo();
        Logging.DefaultFormatter = new LogTimeStamper();
        // Control passes to the callback chain, and Startup returns before any network result
        // arrives.
        Env.StartUpdateFlow();
    }

    /// <summary>
    /// Queues the init operation on netflow. The environment callback stores server ids and
    /// analytics state, and OnSucceed continues to StartDCPUpdate. Restart also re-enters the chain
    /// here.
    /// </summary>
    private static void StartUpdateFlow()
    {
        LoadingLogger.Info("Env.StartUpdateFlow");
        Env.netflow.ExecuteOperation(new TelbeToInit
        {
            OnDCPGetEnvironmentSuccess = delegate(DCPGetEnvironment.Result result)
            {
                Env.ProcessEnviromentConfig(result);
            },
            OnSucceed = delegate
            {
                Env.StartDCPUpdate();
            }
        });
    }

    /// <summary>
    /// Copies the environment's cgs id, game id and telbeto endpoint into Env.ids, then passes the
    /// whole result to analytics.
    /// </summary>
    private static void ProcessEnviromentConfig(DCPGetEnvironment.Result result)
    {
        Env.ids.cgsCode = result.environmentState.cgsId;
        Env.ids.gameCode = result.environmentState.gameId;
        Env.ids.telbeToEndPoint = result.environmentState.endPoint;
        Env.gameAnalytics.UpdateAnalyticState(result);
    }

    /// <summary>
    /// Stops the platform's indeterminate spinner and reports loading step 1 of the 1-4 sequence
    /// used through boot. The game load stage runs only when the config update succeeds.
    /// </summary>
    private static void StartDCPUpdate()
    {
        LoadingLogger.Info("Env.StartDCPUpdate");
        AJavaTools.UI.StopIndeterminateProgress();
        GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs"));
        Env.netflow.ExecuteOperation(new DCPUpdate
        {
            OnSucceed = delegate
            {
                Env.StartGameloadFlow();
            }
        });
    }

    /// <summary>
    /// Game services start once per process. GameServicesStarted is never cleared in this class, so
    /// a SoftRestart coming back here skips straight to LoadPlayState; starting them again would
    /// make StartupService throw.
    /// </summary>
    private static void StartGameloadFlow()
    {
        LoadingLogger.Info("Env.StartGameloadFlow");
        if (!Env.flags.Has(EnvFlags.GameServicesStarted))
        {
            Env.iaps = Env.StartupService<IAPs>();
            Env.adx = Env.StartupService<AdX>();
            Env.rateMe = Env.StartupService<RateMe>();
            Env.playTime = Env.StartupService<PlayTime>();
            Env.nanigans = Env.StartupService<Nanigans>();
            Env.notifications = Env.StartupService<Notifications>();
            Env.playhaven = Env.StartupService<Playhaven>();
            Env.chartBoost = Env.StartupService<ChartBoost>();
            Env.staticData = Env.StartupService<StaticData>();
            Env.player = Env.StartupService<Player>();
            Env.helpShift = Env.StartupService<HelpShift>();
            Env.flags.Set(EnvFlags.GameServicesStarted);
        }
        Env.LoadPlayState();
    }

    private static void LoadPlayState()
    {
        LoadingLogger.Info("Env.LoadPlayState");
        // Both flags are cleared before the request. Until OnStateLoaded sets PlayStateLoaded
        // again, CheckCurrency and SyncMailLeaderboards treat the state as unloaded.
        Env.flags.Reset(EnvFlags.PlayStateLoaded);
        Env.flags.Reset(EnvFlags.GameStarted);
        GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(2, "Loading save data"));
        // Waits for netflow's queue to flush before calling cgs, so the save request comes after
        // any operations already queued.
        Env.netflow.FlushOperationsQueue(delegate
        {
            // The first load in a process opens a session and starts the services that depend on
            // game state. SessionStarted is never cleared here, so later loads after Restart or
            // SoftRestart use a plain load and keep those services running.
            if (!Env.flags.Has(EnvFlags.SessionStarted))
            {
                Env.cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), delegate(Cmd_startSession.Response response)
                {
                    GlobalLogger.Info("CK3 TELBETO: LOADED NEW SESSION PLAYSTATE.", new object[0]);
                    Env.play.AssignGameState(response.data);
                    Env.ids.cgsBuildTag = response.buildTag;
                    // Mail has to exist before StartGamePlay, which polls mailDispatcher when no
                    // tutorial is running.
                    Env.StartMailService();
                    Env.watchdog = Env.StartupService<Watchdog>();
                    Env.energy = Env.StartupService<Energy>();
                    Env.supplyCollector = Env.StartupService<SupplyCollector>();
                    Env.offers = Env.StartupService<Offers>();
                    Env.autoRestarter = Env.StartupService<AutoRestarter>();
                    Env.leaderboards = Env.StartupService<Leaderboards>();
                    Env.achievements = Env.StartupService<Achievements>();
                    Env.contextualTutorial = Env.StartupService<ContextualTutorial>();
                    Env.playhaven.InitPushNotifications();
                    Env.OnStateLoaded(response.serverTime, response.activeLeaderboards, response.lastLeaderboardSync, response.data.PlayerData.CurrentBracketEventBracketName);
                    // Set only after every session service has started, so a response that never
                    // arrives leaves the next load on this branch.
                    Env.flags.Set(EnvFlags.SessionStarted);
                });
            }
            else
            {
                Env.cgs.SendCmd_load(new Cmd_load.Request.Parameters(), delegate(Cmd_load.Response response)
                {
                    GlobalLogger.Info("CK3 TELBETO: RE-LOADED PLAYSTATE.", new object[0]);
                    Env.play.AssignGameState(response.data);
                    // On a reload the new energy bars are broadcast straight to listeners.
                    GameMessenger.Get<MessageEnergyChanged>().Send(response.data.PlayerData.EnergyBars);
                    Env.OnStateLoaded(response.serverTime, response.activeLeaderboards, response.lastLeaderboardSync, response.data.PlayerData.CurrentBracketEventBracketName);
                });
            }
        });
    }

    /// <summary>
    /// Applies a freshly loaded save. Leaderboard parameters reach the rules before the
    /// leaderboards service refreshes, the rules start, and the player service is rebuilt from
    /// them. The server clock is updated before the watchdog reads UtcNow, so watchers are checked
    /// against the new time. Then PlayStateLoaded is set, GameplayRunning is cleared, step 3 is
    /// reported and resources are prepared.
    /// </summary>
    private static void OnStateLoaded(DateTime timeFromServer, List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend)
    {
        Env.play.rules.UpdateLeaderboardsParams(activeLeaderboards, lastLeaderboardSync, currentEventBracketLeaderboardNameForSend);
        Env.leaderboards.UpdateLeaderboards(activeLeaderboards);
        Env.play.rules.StartGame();
        Env.UpdatePlayerService();
        Env.gameAnalytics.AssignPlaystate(Env.play.rules.gameState);
        Env.serverTime.UpdateServerTime(timeFromServer);
        Env.watchdog.UpdateWatchers(Env.play.rules.gameState.WatchdogItems, Env.serverTime.UtcNow);
        Env.flags.Set(EnvFlags.PlayStateLoaded);
        Env.flags.Reset(EnvFlags.GameplayRunning);
        GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(3, "Preparing"));
        Env.PrepareToStartGameplay();
    }

    /// <summary>
    /// With no state loaded, onComplete is invoked directly and mail is not polled. Otherwise mail
    /// is polled; the leaderboards sync receives onComplete only while GameplayRunning is clear,
    /// and in every other case onComplete is invoked directly.
    /// </summary>
    public static void SyncMailLeaderboards(Action onComplete)
    {
        if (!Env.flags.Has(EnvFlags.PlayStateLoaded))
        {
            LangUtils.InvokeEvent(onComplete);
            return;
        }
        Env.mailDispatcher.Poll();
        if (!Env.flags.Has(EnvFlags.GameplayRunning) && Env.flags.Has(EnvFlags.PlayStateLoaded))
        {
            GlobalLogger.Info("CK3 TELBETO: RE-LOADED PLAYSTATE.", new object[0]);
            Env.leaderboards.SyncIfNeeded(onComplete, true);
        }
        else
        {
            LangUtils.InvokeEvent(onComplete);
        }
    }

    /// <summary>
    /// SkipDLC bypasses resource loading for one pass only. It is cleared after every call, so the
    /// next load goes through ProcessDLC again unless it is set anew.
    /// </summary>
    private static void PrepareToStartGameplay()
    {
        if (!Env.flags.Has(EnvFlags.SkipDLC))
        {
            Env.ProcessDLC();
        }
        else
        {
            Env.StartGamePlay();
        }
        Env.flags.Reset(EnvFlags.SkipDLC);
    }

    /// <summary>
    /// Restart runs before Init, so the player service is rebuilt from the newly assigned reference
    /// data and game state.
    /// </summary>
    private static void UpdatePlayerService()
    {
        LoadingLogger.Info("Env.UpdatePlayerService");
        Env.player.Restart();
        Env.player.Init(Env.play.reference, Env.play.rules.gameState);
    }

    /// <summary>
    /// The dispatcher starts before mail, and its received and failed events are relayed as
    /// GameMessenger messages. The offline proxy flag picks the offline mail variant.
    /// </summary>
    private static void StartMailService()
    {
        Env.mailDispatcher = Env.StartupService<MailDispatcher>();
        Env.mailDispatcher.MailReceived += new EventHandler<MailReceivedEventArgs>(Env.mailDispatcher_MailReceived);
        Env.mailDispatcher.MailRecieveFailed += delegate
        {
            GameMessenger.Get<MessageMailReceiveFailed>().Send();
        };
        Env.mail = (Env.flags.Has(EnvFlags.UsesOfflineProxy) ? Env.StartupService<MailOffline>() : Env.StartupService<Mail>());
        Env.mail.OnUnreadMailCountChanged += new Action(Env.OnUnreadMailCountChanged);
    }

    private static void StartPartnersServices()
    {
    }

    /// <summary>
    /// Keeps one Tutorial service while the save's tutorial is in progress and shuts it down once
    /// it is not. Each branch checks the field first, so repeated calls start or stop nothing
    /// extra.
    /// </summary>
    public static void UpdateTutorialService()
    {
        if (Env.play.rules.gameState.TutorialData.InProgress())
        {
            if (Env.tutorial == null)
            {
                Env.tutorial = Env.StartupService<Tutorial>();
            }
            return;
        }
        if (Env.tutorial != null)
        {
            Env.ShutdownService(Env.tutorial);
            Env.tutorial = null;
        }
    }

    /// <summary>
    /// Same pattern for the drone tutorial, driven by DroneTutorialCompleted.
    /// </summary>
    public static void UpdateDroneTutorialService()
    {
        if (!Env.play.rules.gameState.DroneTutorialCompleted)
        {
            if (Env.droneTutorial == null)
            {
                Env.droneTutorial = Env.StartupService<DroneTutorial>();
            }
        }
        else if (Env.droneTutorial != null)
        {
            Env.ShutdownService(Env.droneTutorial);
            Env.droneTutorial = null;
        }
    }

    /// <summary>
    /// Reports step 4, then loads resources through dlc. After a soft restart its dedicated path is
    /// used; otherwise StartGame receives true when asset bundles are disabled in properties. Both
    /// paths continue into StartGamePlay.
    /// </summary>
    private static void ProcessDLC()
    {
        LoadingLogger.Info("Env.ProcessDLC");
        GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(4, "Loading resources"));
        if (Env.flags.Has(EnvFlags.GameAfterSoftRestart))
        {
            Env.dlc.StartGameAfterSoftRestart(delegate
            {
                // Assigning the current locale to itself runs the locale setter again once
                // resources are in place.
                Strings.Locale = Strings.Locale;
                Env.StartGamePlay();
            });
        }
        else
        {
            Env.dlc.StartGame(!Env.props.UseAssetBundles, delegate
            {
                Strings.Locale = Strings.Locale;
                Env.StartGamePlay();
            });
        }
    }

    /// <summary>
    /// The tutorial services are updated first, so the null checks below match the loaded save.
    /// With a tutorial in progress, the tutorial continues. Otherwise the launch callback is
    /// queued, mail is polled, netflow exception handling is enabled and the menu loads.
    /// </summary>
    private static void StartGamePlay()
    {
        LoadingLogger.Info("Env.StartGame");
        Env.playTime.ResetTimeScale();
        Env.flags.Set(EnvFlags.GameStarted);
        Env.UpdateTutorialService();
        Env.UpdateDroneTutorialService();
        Env.deepLinking.StartProcessing();
        if (Env.tutorial == null)
        {
            Env.playhaven.SetNextPlayhavenOnGUI(new Action(Env.playhaven.GameLaunch));
            Env.mailDispatcher.Poll();
        }
        ScreensManager.PreloadUI();
        if (Env.tutorial != null)
        {
            Env.tutorial.Continue();
        }
        else
        {
            Env.netflow.EnableExceptionsHandling();
            LevelLoader.LoadMenu();
        }
        // Lost purchases are restored on both paths, after the first screen is chosen.
        Env.iaps.RestoreLostTransactionsIfAny(null);
        CustomAndroidUtils.isGameLoaded = true;
        ADebug.Log("DDD: Set isGameLoaded to " + CustomAndroidUtils.isGameLoaded);
        if (AJavaTools.Properties.IsBuildAmazon())
        {
            EnvComponent.Instance.StartCoroutine(ASocial_Wrapper.Instance.AndroidGameServices.DelayedAmazonCloudSave(3f));
        }
    }

    /// <summary>
    /// Full restart. It clears load state and sets GameplayRunning so SyncMailLeaderboards skips
    /// syncing. It resets the network, tutorial, purchase, static data and mail services, shuts
    /// down telbeto, and returns to the boot scene unless already there. Then it re-enters at
    /// StartUpdateFlow, so init and DCP run again.
    /// </summary>
    public static void Restart()
    {
        Env.flags.Reset(EnvFlags.PlayStateLoaded);
        Env.flags.Reset(EnvFlags.GameStarted);
        Env.flags.Set(EnvFlags.GameplayRunning);
        Env.flags.Reset(EnvFlags.GameAfterSoftRestart);
        Env.cgs.Restart();
        Env.netflow.Restart();
        if (Env.tutorial != null)
        {
            Env.tutorial.Restart();
        }
        if (Env.droneTutorial != null)
        {
            // The old drone tutorial is shut down first because StartupService throws while an
            // instance of that type is still registered.
            Env.ShutdownService(Env.droneTutorial);
            Env.droneTutorial = Env.StartupService<DroneTutorial>();
        }
        if (Env.iaps != null)
        {
            Env.iaps.EndIAPs();
            Env.iaps.Restart();
        }
        if (Env.telbeto != null)
        {
            Env.telbeto.Shutdown();
        }
        if (Env.staticData != null)
        {
            Env.staticData.Restart();
        }
        if (Env.mail != null)
        {
            Env.mail.Reset();
        }
        if (Application.loadedLevel != 0)
        {
            LevelLoader.LoadBoot();
        }
        UIElement.manager.ClearCache();
        Env.version = string.Empty;
        Env.StartUpdateFlow();
    }

    /// <summary>
    /// Unlike Restart, this shows the boot loading screen and sets GameAfterSoftRestart for
    /// ProcessDLC. It leaves telbeto running and version unchanged, and re-enters at
    /// StartGameloadFlow once the device is online, skipping init and DCP.
    /// </summary>
    public static void SoftRestart()
    {
        LoadingScreen.HideImmediately();
        LoadingScreen.ShowBootLoading(null);
        Env.flags.Reset(EnvFlags.PlayStateLoaded);
        Env.flags.Reset(EnvFlags.GameStarted);
        Env.flags.Set(EnvFlags.GameplayRunning);
        Env.flags.Set(EnvFlags.GameAfterSoftRestart);
        Env.cgs.Restart();
        Env.netflow.Restart();
        if (Env.tutorial != null)
        {
            Env.tutorial.Restart();
        }
        if (Env.droneTutorial != null)
        {
            Env.ShutdownService(Env.droneTutorial);
            Env.droneTutorial = Env.StartupService<DroneTutorial>();
        }
        if (Env.iaps != null)
        {
            Env.iaps.EndIAPs();
            Env.iaps.Restart();
        }
        if (Env.staticData != null)
        {
            Env.staticData.Restart();
        }
        if (Env.mail != null)
        {
            Env.mail.Reset();
        }
        if (Application.loadedLevel != 0)
        {
            LevelLoader.LoadBoot();
        }
        UIElement.manager.ClearCache();
        if (Env._timeoutSequence != null)
        {
            Env._timeoutSequence.Terminate();
        }
        if (Env._connectSequence != null)
        {
            Env._connectSequence.Terminate();
        }
        // Both sequences share started. The connect sequence sets it once the status leaves
        // Offline. The timeout sequence shows the network error only if it is still false after
        // netflow's NetworkConnection timeout.
        bool started = false;
        Env._connectSequence = new ActionSequence(new GameAction[]
        {
            new ActionTrigger(() => Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline),
            new ActionCall(delegate
            {
                started = true;
                Env.StartGameloadFlow();
            })
        });
        Env._timeoutSequence = new ActionSequence(new GameAction[]
        {
            new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.NetworkConnection)),
            new ActionCall(delegate
            {
                if (started)
                {
                    return;
                }
                NetworkErrorDesc errorDesc = new NetworkErrorDesc();
                errorDesc.caption = Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
                errorDesc.message = Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
                errorDesc.dialogType = ErrorDialogType.Restart;
                errorDesc.printoutUI = new OperationError().GetPrintoutForUI();
                // The watchdog receives SoftRestart as the dialog's action; running it again
                // terminates these sequences before new ones are built.
                Env.networkWatchdog.ErrorDispatch(errorDesc, new Action(Env.SoftRestart));
            })
        });
        Env._timeoutSequence.Start();
        Env._connectSequence.Start();
    }

    /// <summary>
    /// A requested soft restart runs first. Then, while the environment is running, every service
    /// updates and OnUpdate is raised. Services are copied to an array, so ones that start or shut
    /// down during an update do not disturb the loop.
    /// </summary>
    public static void Update()
    {
        if (Env.shouldSoftRestart)
        {
            Env.shouldSoftRestart = false;
            Env.SoftRestart();
        }
        if (!Env.flags.Has(EnvFlags.EnvRunning))
        {
            return;
        }
        Service[] array = Env.services.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            Service service = array[i];
            service.Update();
        }
        LangUtils.InvokeEvent(Env.OnUpdate);
    }

    /// <summary>
    /// Forwards pause changes to each service over a copy of the registry; does nothing before
    /// Startup sets EnvRunning.
    /// </summary>
    public static void OnApplicationPause(bool pause)
    {
        if (!Env.flags.Has(EnvFlags.EnvRunning))
        {
            return;
        }
        Service[] array = Env.services.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            Service service = array[i];
            service.OnApplicationPause(pause);
        }
    }

    /// <summary>
    /// Partner currency is checked only once a save is loaded.
    /// </summary>
    public static void CheckCurrency()
    {
        if (Env.flags.Has(EnvFlags.PlayStateLoaded))
        {
            Env.play.CheckPartnerCurrency();
        }
    }

    /// <summary>
    /// References are refreshed before the broadcast, so listeners read the overridden data.
    /// </summary>
    public static void OnOverrideChanged()
    {
        Env.play.RefreshAllReferences();
        GameMessenger.Get<MessageOverrideChanged>().Send();
    }

    private static void OnUnreadMailCountChanged()
    {
        GameMessenger.Get<MessageUnreadMailCountChanged>().Send();
    }

    private static void mailDispatcher_MailReceived(object sender, MailReceivedEventArgs e)
    {
        GameMessenger.Get<MessageMailReceived>().Send(e.Messages);
    }

    /// <summary>
    /// Each running service draws its immediate-mode GUI, again over a copy of the registry.
    /// </summary>
    public static void DrawUnityGUI()
    {
        if (!Env.flags.Has(EnvFlags.EnvRunning))
        {
            return;
        }
        Service[] array = Env.services.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            Service service = array[i];
            service.DrawUnityGUI();
        }
    }

    /// <summary>
    /// Looks for any registered service assignable to T. If none is found, it creates one with the
    /// parameterless constructor, registers it before calling StartUp, and returns it. Starting a
    /// type that is already registered throws, so callers must call ShutdownService first.
    /// </summary>
    public static T StartupService<T>() where T : Service
    {
        LoadingLogger.Info("Env.StartupService " + typeof(T));
        T t = Enumerable.FirstOrDefault<T>(Enumerable.OfType<T>(Env.services));
        if (t == null)
        {
            t = (Activator.CreateInstance(typeof(T)) as T);
            Env.services.Add(t);
            t.StartUp();
            return t;
        }
        throw new Exception("Services cannot be runned twice");
    }

    /// <summary>
    /// ShutDown runs before removal from the registry; the caller clears its own field.
    /// </summary>
    public static void ShutdownService(Service service)
    {
        service.ShutDown();
        Env.services.Remove(service);
    }

    /// <summary>
    /// Requires Env.tutorial to be set, since ShutdownService calls into the service it is given.
    /// </summary>
    public static void ShutdownTutorial()
    {
        Env.ShutdownService(Env.tutorial);
        Env.tutorial = null;
    }

    /// <summary>
    /// Env.iapRef keeps the item while the dialog is open, and the Yes action PurchaseTStore takes
    /// no arguments. The amount is formatted with group separators and no decimals (12500 gives
    /// 12,500 under an English culture) next to the price from GetTStorePrice.
    /// </summary>
    public static void ShowTStoreConfirmation(IAPRef iapref)
    {
        Env.iapRef = iapref;
        string text = Env.GetTStorePrice(Env.iapRef);
        StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(Env.iapRef.Get_store_item_id());
        string text2 = storeItemRef.Get_amount().ToString("n0");
        string msg = Strings.GetStringFormat("tstore_confirmation", new object[]
        {
            text2,
            text
        });
        StandardDialog.CreateYesNo(string.Empty, msg, new Action(Env.iaps.PurchaseTStore), null);
    }

    /// <summary>
    /// Compares the item's default price with each listed value in turn and returns the paired
    /// display string. A price that is not in the list returns just "WON".
    /// </summary>
    public static string GetTStorePrice(IAPRef iapRef)
    {
        if (iapRef.Get_default_price() == float.Parse(".99"))
        {
            return "1050 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("1.99"))
        {
            return "2100 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("2.99"))
        {
            return "3150 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("3.99"))
        {
            return "4200 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("4.99"))
        {
            return "5260 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("5.99"))
        {
            return "6310 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("6.99"))
        {
            return "7360 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("7.99"))
        {
            return "8420 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("8.99"))
        {
            return "9470 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("9.99"))
        {
            return "10520 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("14.99"))
        {
            return "15780 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("19.99"))
        {
            return "21050 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("29.99"))
        {
            return "31570 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("49.99"))
        {
            return "52630 WON";
        }
        if (iapRef.Get_default_price() == float.Parse("99.99"))
        {
            return "105260 WON";
        }
        return "WON";
    }

    /// <summary>
    /// Looks only at direct subfolders of folderPath. A subfolder is emptied and removed when any
    /// file in it has a name that IsWeaponsPackBundle accepts. Files directly in folderPath and
    /// subfolders with no matching file are kept, and a missing folder is only logged.
    /// </summary>
    public static void DeleteWeaponPack(string folderPath)
    {
        Debug.Log("DDD: DeleteFiles(" + folderPath + ")");
        if (Directory.Exists(folderPath))
        {
            Debug.Log("DDD: Deleting Files in " + folderPath);
            DirectoryInfo directory = new DirectoryInfo(folderPath);
            DirectoryInfo[] directories = directory.GetDirectories();
            DirectoryInfo[] array = directories;
            for (int i = 0; i < array.Length; i++)
            {
                DirectoryInfo directoryInfo = array[i];
                FileInfo[] files = directoryInfo.GetFiles();
                bool flag = false;
                FileInfo[] array2 = files;
                for (int j = 0; j < array2.Length; j++)
                {
                    FileInfo fileInfo = array2[j];
                    if (Env.IsWeaponsPackBundle(fileInfo.Name))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    continue;
                }
                FileInfo[] array3 = files;
                for (int k = 0; k < array3.Length; k++)
                {
                    FileInfo fileInfo2 = array3[k];
                    fileInfo2.Delete();
                }
                directoryInfo.Delete();
            }
        }
        else
        {
            Debug.Log("DDD: Directory does not exist at " + folderPath);
        }
    }

    /// <summary>
    /// Case-sensitive substring test against fixed name fragments. Broad fragments such as "_room"
    /// match many names, so "city_room_02" counts as a weapons pack bundle.
    /// </summary>
    public static bool IsWeaponsPackBundle(string packName)
    {
        return packName.Contains("ar_sig522") || packName.Contains("ba_assets") || packName.Contains("BA_lair") || packName.Contains("navigation_ba") || packName.Contains("ba_units") || packName.Contains("common_units") || packName.Contains("cutscene_settings") || packName.Contains("enemy_sounds") || packName.Contains("_assets") || packName.Contains("_corridor") || packName.Contains("navigation_sf") || packName.Contains("_outdoor") || packName.Contains("_room") || packName.Contains("_sniper") || packName.Contains("_units") || packName.Contains("Sniper_M39EMR") || packName.Contains("storeicons") || packName.Contains("throwable_weapons") || packName.Contains("weapons_pack");
    }
}
