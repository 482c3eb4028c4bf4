/*
 * Fetches the reference config, its override and a super pack through the dynamic content
 * pipeline, each chosen by A/B testing, and reports the outcome through one of the constructor
 * callbacks before finishing. Start either returns embedded reference data at once when the
 * SkipDCP flag is set, or registers the three files, installs a download-failure policy and the
 * pipeline handlers, and starts a from-scratch update. While the update runs, Update turns
 * pipeline progress into a percentage for the progress indicator and a loading message. Each
 * handler restores the screen sleep setting, invokes its callback and calls Finish; on success the
 * cached files are read back, LZ4-decoded when needed, and packed into a Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AJavaTools;
using UnityEngine;
using Zenmetor.ABTesting;
using Zenmetor.ContractKiller3;
using Zenmetor.DynamicContentPipeline;
using static Zenmetor.DynamicContentPipeline.CustomConfigs;
using Zenmetor.Localization;
using static DLC.SuperPack;

namespace Services
{
    internal class DCPGetContent : GameAction
    {
        /// <summary>
        /// These names serve both as A/B testing registration keys and as cache file names;
        /// REF_NAME also indexes the resolution data that sets Env.version.
        /// </summary>
        private const string REF_NAME          = "reference";
        private const string REF_OVERRIDE_NAME = "reference_override";
        private const string SUPER_PACK_NAME   = "super_pack";


        /// <summary>
        /// The byte arrays come from GetConfigData, which passes a null storage read through
        /// unchanged.
        /// </summary>
        public class Result
        {
            public string ABTestingVairiantId;
            public Dictionary<string, string> ABTestingResolve;

            public byte[] reference;
            public byte[] reference_override;
        }

        private Action onVerObsolete;
        private Action onVerDeprecated;
        private Action onConfigsDonwloadFail;
        private Action<Exception> onDCPFail;
        private Action<Result> onDCPSuccess;
        /// <summary>
        /// Optional; Update skips all progress reporting when it is null.
        /// </summary>
        private IOperationStatus progressIndicator;


        public DCPGetContent(Action<Result> onDCPSuccess, Action onVerObsolete, Action onVerDeprecated, Action onConfigsDonwloadFail, Action<Exception> onDCPFail, IOperationStatus progressIndicator)
        {
            this.onVerObsolete = onVerObsolete;
            this.onVerDeprecated = onVerDeprecated;
            this.onConfigsDonwloadFail = onConfigsDonwloadFail;
            this.onDCPFail = onDCPFail;
            this.onDCPSuccess = onDCPSuccess;
            this.progressIndicator = progressIndicator;
        }

        public override void Start()
        {
            GlobalLogger.Info("CK3 NETWORK: STARTING DYNAMIC CONTENT PIPELINE.");
            
            // Subscribed before the skip check, so it is active on both paths; Release removes it
            // again.
            Env.OnUpdate += this.Update;

            if (Env.flags.Has(EnvFlags.SkipDCP))
            {
                GlobalLogger.Info("CK3 NETWORK: SUCCESSFULLY FINISHED DYNAMIC CONTENT PIPELINE.");
                Result result = new Result();
                result.reference = ReferenceReader.Read();
                result.reference_override = ReferenceReader.ReadOverride();
                // The "Offline" markers let consumers tell embedded data from a downloaded A/B
                // resolution.
                result.ABTestingVairiantId = "Offline";
                result.ABTestingResolve = new Dictionary<string, string>() {
                    { "VariantId", "Offline" },
                    { "referenceId", "Offline" },
                    { DCPGetContent.REF_NAME, "reference.xml(embeded)"},
                    { DCPGetContent.REF_OVERRIDE_NAME, "reference_override.xml(embeded)"}
                };

                LangUtils.InvokeEvent(onDCPSuccess, result);
                Finish();
                return;
            }

            // Setup async updates and override binary files
            CustomConfigs.UnregisterAll();
            // UnregisterAll clears files registered by earlier runs, such as the environment
            // configs DCPGetEnvironment registers, so only this action's files are fetched.
            CustomConfigs.RegisterABTestedDownloadableFile(REF_NAME, RefFilename);
            CustomConfigs.RegisterABTestedDownloadableFile(REF_OVERRIDE_NAME, RefOverrideFilename);
            // Download-failure policy: the first file whose state is DiskOutOfFreeSpace fails the
            // resolver with that exception and stops the scan; any other failure is logged with
            // every file's state and retried.
            CustomConfigs.OnDownloadingFailed = delegate (CustomConfigs.Resolver resolver) {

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
                AppLogger.Warn("DCPGetContent. Downloading failed: " + debugInfo + " Retrying...");
                resolver.Retry();
            };
            
            RegisterSuperPackForDownloading();

            // The locale is set before the pipeline starts, so it is among the A/B testing
            // parameters when the resolver runs.
            ABTesting.parameters.Set("LOCALE", Strings.Locale);

            var abTestingResolver = new Zenmetor.ABTesting.TelbetoABTestingResolver(
                                            Env.ids.cgsCode,
                                            Env.netflow.GetOperationTimeout(OperationCode.TelbeToABTesting),
                                            null);

            DynamicContent.Init(EndPointData.GetConfigsUrl(Env.props), abTestingResolver);
            DynamicContent.OnObsoleteForcedUpdate    = this.Handle_ObsoleteForcedUpdate;
            DynamicContent.OnDeprecatedForcedUpdate  = this.Handle_DeprecatedForcedUpdate;
            DynamicContent.OnFail                    = this.Handle_DLCFail;
            DynamicContent.OnSuccess                 = this.Handle_DCPSuccess;

            // Keeps the screen awake during the download; every handler below puts it back to
            // SystemSetting.
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

            // No second update is started while one is running; this action then relies on the
            // handlers assigned above.
            if (!DynamicContent.IsUpdateInProgress())
                DynamicContent.StartContentUpdate(DynamicContent.UpdateOptions.FromScratch);
            else
                GlobalLogger.Info("CK3 NETWORK: DYNAMIC CONTENT PIPELINE UPDATE ALREADY IN PROGRESS.");
        }

        // Update DLC progress
        private void Update()
        {
            if (progressIndicator != null && DynamicContent.IsUpdateInProgress())
            {
                // Progress is a fraction; for example 0.456 times 100 rounds to 46.
                int progressPercent = UnityEngine.Mathf.RoundToInt(DynamicContent.Progress * 100.0f);

                progressIndicator.text = Strings.GetParticularStringFormat("Message while game updates content from server", "LID_LOADING_PERCENT", progressPercent);
                // The same percentage is also broadcast as a loading message, independent of the
                // indicator text.
                GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(1, "Loading configs " + progressPercent + "%"));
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

            // The pipeline is stopped before the caller is told, so no further pipeline events
            // follow a forced update.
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

        private void Handle_DCPSuccess()
        {
            LoadingLogger.Info("DCPGetContent --> Handle_DCPSuccess");

            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

            byte[] configReference;
            byte[] configOverride;
            // Both config reads share one try, so a failure in either one reports only
            // onConfigsDonwloadFail and produces no Result.
            try
            {
                configReference = GetConfigData(RefFilename);
                configOverride = GetConfigData(RefOverrideFilename);
            }
            catch (Exception e)
            {
                GlobalLogger.Info("DLC: CONFIGURATION LOAD FROM CACHE FAILED: " + e.Message);

                LangUtils.InvokeEvent(onConfigsDonwloadFail);
                Finish();
                return;
            }

            // Runs only after both configs loaded; a super pack read failure is logged inside and
            // does not block success.
            ReadDownloadedSuperPack();
            
            GlobalLogger.Info("CK3 NETWORK: SUCCESSFULLY FINISHED DYNAMIC CONTENT PIPELINE.");

            Result result = new Result();
            result.reference          = configReference;
            result.reference_override = configOverride;
            result.ABTestingVairiantId= DynamicContent.ABTestingResolution.VariantId;

            // Copied into a new dictionary, so the Result does not share the pipeline's map.
            result.ABTestingResolve = new Dictionary<string, string>(DynamicContent.ABTestingResolution.Data);

            // Requires the resolution data to hold the "reference" key; the dictionary indexer
            // throws KeyNotFoundException otherwise, and this line is outside the try.
            Env.version = result.ABTestingResolve[DCPGetContent.REF_NAME];
            
            // Network analytics are switched on or off from the same A/B resolution data.
            NetworkAnalytics.Event.SetEnabled(NetworkAnalytics.Utils.GetStateFromABTesting(result.ABTestingResolve));

            LangUtils.InvokeEvent(onDCPSuccess, result);
            Finish();

            LoadingLogger.Info("DCPGetContent --> Handle_DCPSuccess - complete");
        }

        #endregion

        #region SuperPack
        
        private void RegisterSuperPackForDownloading()
        {
            string key = SUPER_PACK_NAME;
            DLC.SuperPack.Logger.Info("Register for downloading super pack AB key = {0}", key);
            
            CustomConfigs.RegisterABTestedDownloadableFile(key, SuperPackFilename);
        }

        /// <summary>
        /// On success the bytes are handed to Env.dlc.dlc; if the read throws, the warning is
        /// logged and the DLC keeps whatever super pack data it had.
        /// </summary>
        private void ReadDownloadedSuperPack()
        {
            byte[] data = null;
            try
            {
                data = GetConfigData(SuperPackFilename);
            }
            catch (Exception ex)
            {
                DLC.SuperPack.Logger.Warn("Cannot load super pack data: {0}", ex.Message);
                return;
            }

            Env.dlc.dlc.SetSuperPackData(data);
        }
        
        #endregion

        private static string RefFilename
        {
            get { return GetLocalFilename(REF_NAME); }
        }

        private static string RefOverrideFilename
        {
            get { return GetLocalFilename(REF_OVERRIDE_NAME); }
        }
        
        private static string SuperPackFilename
        {
            get { return GetLocalFilename(SUPER_PACK_NAME); }
        }

        /// <summary>
        /// All three files live in Unity's temporary cache path; for example REF_NAME maps to that
        /// path plus "reference".
        /// </summary>
        private static string GetLocalFilename(string filename)
        {
            return Path.Combine(UnityEngine.Application.temporaryCachePath, filename);
        }

        /// <summary>
        /// Reads the cached bytes and, when they start with the LZ4 "ZV" header at offset 0,
        /// decodes the whole buffer; other data, including null, is returned as is.
        /// </summary>
        private static byte[] GetConfigData(string filename)
        {
            byte[] data = StorageManager.ReadFromLocation(filename);

            if (data != null && Compression.LZ4Header.StartsWithZV(data, 0))
            {
                GlobalLogger.Warn("File {0} looks like compressed, decoding...", filename);
                data = Compression.LZ4Decoder.Decode(new MemoryStream(data));
            }
            
            return data;
        }
    }

}
