/*
 * Downloads an environment config and a maintenance config from a given base URL through the
 * dynamic content pipeline, decodes both as JSON into a Result, and reports through the
 * constructor callbacks before finishing. With the SkipDCP flag set, Start instead returns a fixed
 * test environment and localized maintenance messages. Unlike DCPGetContent, the files are not A/B
 * tested, a failed download that isn't a disk-space problem fails at once with
 * BadInternetConnectionException instead of retrying, and onStart chooses between a forced full
 * update and a prior check that can skip downloading. Handle_DCPSuccess reads the cached files
 * either after a pipeline update or straight from the check result. CanAvoidMaintenance is a
 * separate static query that caches whether a local config entry exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AJavaTools;
using UnityEngine;
using Zenmetor.ABTesting;
using Zenmetor.ContractKiller3;
using Zenmetor.DynamicContentPipeline;
using static Zenmetor.DynamicContentPipeline.CustomConfigs;
using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;


namespace Services
{
    public class DCPGetEnvironment : GameAction
    {
        /// <summary>
        /// Each name is used twice: appended to baseUrl after "/" to form the download URL, and
        /// combined with GameInfo.GetFilesPath() to form the local cache path.
        /// </summary>
        private const String Environment_config = "Environment.config";
        private const String Maintenance_config = "Maintenance.config";
        private const String Local_config = "Local.config";
        /// <summary>
        /// Its nested classes are the decode targets for the two downloaded JSON files in
        /// Handle_DCPSuccess.
        /// </summary>
        public class Result
        {
            public EnvironmentState environmentState;
            public MaintenanceState maintenanceState;

            public class EnvironmentState
            {
                public string gameId;
                public string cgsId;
                public zenmetor.Telbeto.Endpoint endPoint;
                public int maxRetryCount;
                /// <summary>
                /// Starts as an empty dictionary, so a Result built in code, as in the skip path
                /// which never sets it, still has a non-null map.
                /// </summary>
                public Dictionary<OperationCode, Int32> timeouts = new Dictionary<OperationCode, Int32>();

                public String kontagentEnabled;
                public String kontagentIdPROD;
                public String kontagentIdQA;
                
                public String zenmetorAnalyticEnabled;
                public String zenmetorAnalyticRegion;
                public String zenmetorAnalyticAccountId;
                public String zenmetorAnalyticIdentityPoolId;
                public String zenmetorAnalyticUnauthRoleArn;
                public String zenmetorAnalyticAuthRoleArn;
                public String zenmetorAnalyticStreamNameQA;
                public String zenmetorAnalyticStreamNamePROD;
                public String zenmetorAnalyticAppNameQA;
                public String zenmetorAnalyticAppNamePROD;
                public String zenmetorAnalyticEnvQA;
                public String zenmetorAnalyticEnvPROD;

                public String zenmetorGeolocationURL;
            }
            public class MaintenanceState
            {
                /// <summary>
                /// Explicit values 0 and 1; OFF is the enum default, so an unset status reads as
                /// OFF.
                /// </summary>
                public enum Status
                {
                    OFF = 0,
                    ON  = 1
                }
                public enum Throttle
                {
                    OFF = 0,
                    ON  = 1
                }

                public Status status;
                public String message;
                public Throttle throttle;
                public String throttleMessage;
                /// <summary>
                /// Held as a string; the skip path sets "0".
                /// </summary>
                public String pvp_throttle_blocking_percentage;
            }
        }

        private Action onVerObsolete;
        private Action onVerDeprecated;
        private Action onConfigsDonwloadFail;
        private Action<Exception> onDCPFail;
        private Action<Result> onDCPSuccess;
        private IOperationStatus progressIndicator;

        private String baseUrl;
        /// <summary>
        /// When true, Start forces a full update; when false, it first checks whether anything
        /// changed.
        /// </summary>
        private Boolean onStart;

        public DCPGetEnvironment(String baseUrl, Boolean onStart, Action<Result> onDCPSuccess, Action onVerObsolete, Action onVerDeprecated, Action onConfigsDonwloadFail, Action<Exception> onDCPFail, IOperationStatus progressIndicator)
        {
            this.onVerObsolete = onVerObsolete;
            this.onVerDeprecated = onVerDeprecated;
            this.onConfigsDonwloadFail = onConfigsDonwloadFail;
            this.onDCPFail = onDCPFail;
            this.onDCPSuccess = onDCPSuccess;
            this.progressIndicator = progressIndicator;
            this.baseUrl = baseUrl;
            this.onStart = onStart;
        }

        public override void Start()
        {   
            GlobalLogger.Info("CK3 NETWORK: STARTING DYNAMIC CONTENT PIPELINE FOR GETTING TELBETO ENVIRONMENT");
            Env.OnUpdate += this.Update;

            // Offline result: status and throttle are never assigned, so both stay at their
            // default OFF, and only the messages and percentage are filled in.
            if (Env.flags.Has(EnvFlags.SkipDCP))
            {
                GlobalLogger.Info("CK3 NETWORK: SUCCESSFULLY FINISHED DYNAMIC CONTENT PIPELINE FOR GETTING TELBETO ENVIRONMENT.");

                LangUtils.InvokeEvent(onDCPSuccess, new Result
                {
                    environmentState = new Result.EnvironmentState
                                      {
                                          gameId      = "com.zenmetor.ck3",
                                          endPoint    = zenmetor.Telbeto.Endpoint.TEST,
                                          cgsId       = "main_test",
                                          maxRetryCount = 2
                                      },
                    maintenanceState = new Result.MaintenanceState
                                       {
                                           message =
                                               Strings.GetParticularString(
                                                   "System message",
                                                   "Server Maintenance is being held. Please, try again later"),
                                           throttleMessage =
                                               Strings.GetParticularString(
                                                   "System message",
                                                   "Game servers are overloaded. Please, try again later"),
                                            pvp_throttle_blocking_percentage = "0"
                                       }
                });
                this.Finish();
                return;
            }

            CustomConfigs.UnregisterAll();
            // For example, with base URL B the file at B/Environment.config is saved to the files
            // path as Environment.config.
            CustomConfigs.RegisterDownloadableFile(
                new[] {this.baseUrl + "/" + Environment_config},
                Path.Combine(GameInfo.GetFilesPath(), Environment_config));
            CustomConfigs.RegisterDownloadableFile(
                new[]
                    {
                        this.baseUrl + "/" + Maintenance_config
                    },
                Path.Combine(GameInfo.GetFilesPath(), Maintenance_config));

            // A null resolver is passed, matching the plain, non-A/B-tested file registrations
            // above.
            DynamicContent.Init(EndPointData.GetConfigsUrl(Env.props), null);

            DynamicContent.OnObsoleteForcedUpdate = this.Handle_ObsoleteForcedUpdate;
            DynamicContent.OnDeprecatedForcedUpdate = this.Handle_DeprecatedForcedUpdate;
            DynamicContent.OnFail = this.Handle_DLCFail;
            DynamicContent.OnSuccess = this.Handle_DCPSuccess;
            // Disk-space failures fail with DiskOutOfFreeSpaceException as in DCPGetContent; any
            // other failure fails immediately with the collected file states in the message, so
            // there is no retry here.
            CustomConfigs.OnDownloadingFailed = delegate(CustomConfigs.Resolver resolver)
            {

                string debugInfo = string.Empty;
                foreach (CustomConfigs.CheckReport.FileInfo file in resolver.checkReport.Files)
                {
                    debugInfo += "file = " + file.Filename + " onlineState = " + file.onlineState + " | ";
                    if (file.onlineState == CustomConfigs.CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace)
                    {
                        resolver.Fail(new DiskOutOfFreeSpaceException(string.Format("Not enough space to load file named \"{0}\"", file.Filename)));
                        return;
                    }
                }

                AppLogger.Warn("DCPGetEnviroment. Downloading failed: " + debugInfo + " Fail!");
                resolver.Fail(new BadInternetConnectionException(string.Format("Bad internet connection on download files: \"{0}\"", debugInfo)));
            };
            

            // Gives custom dynamic content the same share of the progress meter that asset bundles
            // have.
            DynamicContent.ProgressMeterSplitting[DynamicContent.UpdateScope.CustomDynamicContent] =
               DynamicContent.ProgressMeterSplitting[DynamicContent.UpdateScope.AssetBundles];

            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
            if (!DynamicContent.IsUpdateInProgress())
            {
                if (this.onStart)
                {
                    DynamicContent.StartContentUpdate(DynamicContent.UpdateOptions.FromScratch);
                }
                else
                {
                    // Subscribed before the check starts so the report is not missed; the handler
                    // unsubscribes itself, so repeated runs don't stack handlers.
                    DynamicContent.onCheckFinished += this.OnDCPCheckForUpdatesFinished;
                    DynamicContent.CheckForUpdates(DynamicContent.CheckOptions.Immediate);
                }
            }
            else
                GlobalLogger.Info("CK3 NETWORK: DYNAMIC CONTENT PIPELINE UPDATE ALREADY IN PROGRESS.");
        }

        /// <summary>
        /// An obsolete or deprecated binary, or new custom content, triggers a full update, which
        /// then reports through the pipeline handlers; otherwise the cached files are taken as
        /// current and read directly.
        /// </summary>
        private void OnDCPCheckForUpdatesFinished(DynamicContent.ICheckReport obj)
        {
            DynamicContent.onCheckFinished -= this.OnDCPCheckForUpdatesFinished;

            GlobalLogger.Info("CK3 NETWORK: DYNAMIC CONTENT PIPELINE CHECK FOR UPDATE FINISHED. isBinaryObsolete = " + obj.isBinaryObsolete 
                + " isBinaryDeprecated = " + obj.isBinaryDeprecated);

            if (obj.isBinaryObsolete || obj.isBinaryDeprecated
                || obj.newCustomDynamicContent != null)
            {
                DynamicContent.StartContentUpdate(DynamicContent.UpdateOptions.FromScratch);
            }
            else
            {
                this.Handle_DCPSuccess();
            }
        }

        private void Update()
        {
            // Unlike DCPGetContent, only the indicator text is updated; no loading message is
            // sent.
            if (progressIndicator != null && DynamicContent.IsUpdateInProgress())
            {
                int progressPercent = UnityEngine.Mathf.RoundToInt(DynamicContent.Progress * 100.0f);

                progressIndicator.text = Strings.GetParticularStringFormat("Message while game updates content from server", "LID_LOADING_PERCENT", progressPercent);
            }
        }

        // GameAction override
        protected override void Release()
        {
            base.Release();

            Env.OnUpdate -= this.Update;
        }


        #region Event handling

        private void Handle_ObsoleteForcedUpdate(ForcedUpdateResolver resolver)
        {
            GlobalLogger.Info("DLC: CLIENT VERSION IS OBSOLETE. FORCED UPDATE REQUIRED.");

            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

            resolver.StopPipeline();
            LangUtils.InvokeEvent(onVerObsolete);
            Finish();
        }

        private void Handle_DeprecatedForcedUpdate(ForcedUpdateResolver resolver)
        {
            GlobalLogger.Info("DLC: CLIENT VERSION IS DEPRECATED");

            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

            resolver.StopPipeline();
            LangUtils.InvokeEvent(onVerDeprecated);
            Finish();
        }

        private void Handle_DLCFail(Exception error)
        {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
            
            GlobalLogger.Info("DLC: UPDATE FAILED: " + error.Message);
            
            LangUtils.InvokeEvent(onDCPFail, error);
            Finish();
        }

        /// <summary>
        /// Any exception while reading or decoding goes to onConfigsDonwloadFail, for example a
        /// missing file, a null read (Encoding.GetString throws on null) or malformed JSON.
        /// </summary>
        private void Handle_DCPSuccess()
        {
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

            Result result = new Result();

            try
            {
                result.environmentState =
                    JSONCodec.Decode<Result.EnvironmentState>(
                        Encoding.UTF8.GetString(
                            StorageManager.ReadFromLocation(Path.Combine(GameInfo.GetFilesPath(), Environment_config))));
                result.maintenanceState =
                    JSONCodec.Decode<Result.MaintenanceState>(
                        Encoding.UTF8.GetString(
                            StorageManager.ReadFromLocation(Path.Combine(GameInfo.GetFilesPath(), Maintenance_config))));
            }
            catch (Exception e)
            {
                GlobalLogger.Info("DLC: CONFIGURATION LOAD FROM CACHE FAILED: " + e.Message);

                LangUtils.InvokeEvent(onConfigsDonwloadFail);
                Finish();
                return;
            }

            GlobalLogger.Info("CK3 NETWORK: SUCCESSFULLY FINISHED DYNAMIC CONTENT PIPELINE.");
            LangUtils.InvokeEvent(onDCPSuccess, result);
            Finish();
        }
        #endregion

        /// <summary>
        /// The first call checks whether Local.config exists as a file or a directory in the
        /// temporary cache path and stores the answer in Env.canAvoidMaintenance; later calls
        /// return that cached value. An exception returns false and leaves the cache unset, so the
        /// next call checks again.
        /// </summary>
        public static bool CanAvoidMaintenance()
        {
            try
            {
                if (!Env.canAvoidMaintenance.HasValue)
                {
                    string fileName = Path.Combine(UnityEngine.Application.temporaryCachePath, Local_config);
                    Env.canAvoidMaintenance = File.Exists(fileName) || Directory.Exists(fileName);
                    UnityEngine.Debug.Log("DDD: canAvoidMaintenance " + Path.Combine(UnityEngine.Application.temporaryCachePath, Local_config) + " " + Env.canAvoidMaintenance);
                }
                return Env.canAvoidMaintenance.Value;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
