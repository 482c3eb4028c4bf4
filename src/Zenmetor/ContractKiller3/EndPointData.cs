/*
 * Maps each Endpoint value to a remote configuration URL, building the table lazily on first use
 * of GetConfigsUrl. Some URLs are composed from build data such as the lower-cased build type, the
 * short bundle version or the build tag. Once built, marker files at the root of external storage
 * can redirect entries between the production and test URLs, and the resulting values are logged.
 * An offline game gets no URL at all.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    // This class uses debug flag files
    // to decide which Endpoint URL we should hit for the games tuning
    public static class EndPointData
    {
        // The URLs list to support all of our QA/Live Games
        private static Dictionary<Endpoint, string> URLS = null;
        /// <summary>
        /// Returns null when props.Online is false, before the table is touched; otherwise the URL
        /// for props.endPoint.
        /// </summary>
        public static string GetConfigsUrl(GameProperties props)
        {
            if (!props.Online)
            {
                return null;
            }

            // Built once per process; later calls reuse the table, so marker files added
            // afterwards have no effect within the same process.
            if (URLS == null)
            {
                InitURLS();
            }

            // If the assertion does not stop execution, the indexer below throws
            // KeyNotFoundException for a missing endpoint.
            Assertion.Check(URLS.ContainsKey(props.endPoint), "Cannot find URL for passed endPoint = {0}", props.endPoint);

            return URLS[props.endPoint];
        }
        private static void InitURLS()
        {
            // Filled in a local dictionary and only then published to URLS.
            Dictionary<Endpoint, string> newURLS = new Dictionary<Endpoint, string>();
            newURLS.Add(Endpoint.DEV, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/dev");
            newURLS.Add(Endpoint.DEV2, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/dev2");
            newURLS.Add(Endpoint.DEV3, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/dev3");
            newURLS.Add(Endpoint.DEV4, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/dev4");
            newURLS.Add(Endpoint.DEV5, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/dev5");
            newURLS.Add(Endpoint.TEST, "http://configs.example/contractkiller3-stage/contractkiller3/google/environments/test");
            newURLS.Add(Endpoint.TEST2, "http://configs.example/contractkiller3-stage/contractkiller3/ios/editor/test2");
            newURLS.Add(Endpoint.TEST3, "http://configs.example/contractkiller3-stage/contractkiller3/google/environments/test3");
            // The build type is lower-cased, so a build type "Release" yields the "release" path
            // segment.
            newURLS.Add(Endpoint.TEST4, "http://configs.example/contractkiller3-stage/contractkiller3/" +
                                        AJavaTools.Properties.GetBuildType().ToLower() + "/environments/test4");
            // SUBMISSION and PROD share the same URL, both ending in the short bundle version.
            newURLS.Add(Endpoint.SUBMISSION, "http://configs.example/contractkiller3-live/contractkiller3/ios/" +
                                             Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString);
            newURLS.Add(Endpoint.PROD, "http://configs.example/contractkiller3-live/contractkiller3/ios/" +
                                       Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString);
            newURLS.Add(Endpoint.PROD2, "http://configs.example/contractkiller3-live/contractkiller3/" +
                                        AJavaTools.Properties.GetBuildType().ToLower() + "/2.0.0");
            newURLS.Add(Endpoint.PREPROD, "http://configs.example/contractkiller3-stage/contractkiller3/ios/clients/" +
                                          Zenmetor.UnityBuildSystem.BuildInfo.buildTag);
            newURLS.Add(Endpoint.PROD_CHINA_IOS, "http://configs.example/contractkiller3cn-live/ios/" +
                                                 Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString);
            newURLS.Add(Endpoint.PROD_CHINA_AND, "http://configs.example/contractkiller3cn-live/android/" +
                                                 Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString);

            URLS = newURLS;

            // Only the first flag present applies, checked in the order PROD2, TEST, TEST3, TEST4;
            // each later getter touches the filesystem only when the earlier ones were false.
            if (SwitchToProd2)
            {
                // Switch TEST to PROD2
                URLS.Remove(Endpoint.TEST);
                URLS.Remove(Endpoint.TEST3);
                // PROD2 was added above and is not removed in this branch, so TryGetValue finds it
                // and the string.Empty start value is overwritten.
                string prodURL = string.Empty;
                URLS.TryGetValue(Endpoint.PROD2, out prodURL);
                // Add throws on an existing key, which is why TEST and TEST3 were removed first;
                // afterwards both resolve to the PROD2 URL.
                URLS.Add(Endpoint.TEST, prodURL);
                URLS.Add(Endpoint.TEST3, prodURL);
            }
            else if (SwitchToTest)
            {
                // Switch PROD2 to TEST
                URLS.Remove(Endpoint.PROD2);
                string stageURL = string.Empty;
                URLS.TryGetValue(Endpoint.TEST, out stageURL);
                // PROD2 now resolves to the unchanged TEST URL.
                URLS.Add(Endpoint.PROD2, stageURL);
            }
            else if (SwitchToTest3)
            {
                // Switch PROD2 to TEST3
                URLS.Remove(Endpoint.PROD2);
                string stageURL = string.Empty;
                URLS.TryGetValue(Endpoint.TEST3, out stageURL);
                // PROD2 now resolves to the TEST3 URL.
                URLS.Add(Endpoint.PROD2, stageURL);
            }
            else if (SwitchToTest4)
            {
                // Switch PROD2 to TEST4
                URLS.Remove(Endpoint.PROD2);
                string stageURL = string.Empty;
                URLS.TryGetValue(Endpoint.TEST4, out stageURL);
                // PROD2 now resolves to the TEST4 URL, which includes the lower-cased build type.
                URLS.Add(Endpoint.PROD2, stageURL);
            }

            // Logs the final PROD2, TEST, TEST3 and TEST4 entries, reusing the one variable for
            // each lookup.
            string finalEndPoint = string.Empty;
            URLS.TryGetValue(Endpoint.PROD2, out finalEndPoint);
            ADebug.Log("DDD: EndPoint for Prod2 = " + finalEndPoint);
            URLS.TryGetValue(Endpoint.TEST, out finalEndPoint);
            ADebug.Log("DDD: EndPoint for Test = " + finalEndPoint);
            URLS.TryGetValue(Endpoint.TEST3, out finalEndPoint);
            ADebug.Log("DDD: EndPoint for Test3 = " + finalEndPoint);
            URLS.TryGetValue(Endpoint.TEST4, out finalEndPoint);
            ADebug.Log("DDD: EndPoint for Test4 = " + finalEndPoint);
        }

        // For debug purpose, we can switch from EndPoint to EndPoint
        // When the environment is PROD and we need to switch to TEST. We will setup the build with flag = .TEST file
        private static bool SwitchToProd2
        {
            get
            {
                // Unlike the other three flags, this one is checked only in debug builds; in other
                // builds it is false without touching the filesystem.
                if (Debug.isDebugBuild)
                {
                    // Removing the app-specific "Android/data/.../files" part leaves the storage
                    // root, so "/storage/emulated/0/Android/data/<package>/files" becomes
                    // "/storage/emulated/0/.PROD2".
                    string filePath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".PROD2";
                    // Either a file or a directory with that name sets the flag.
                    bool switchFlagToProd2 = File.Exists(filePath) || Directory.Exists(filePath);
                    ADebug.Log("DDD: switchFlag to PROD2 = " + switchFlagToProd2);
                    return switchFlagToProd2;
                }
                return false;
            }
        }
        private static bool SwitchToTest
        {
            get
            {
                // We need to read .TEST flag in root folder inside external path
                string filePath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".TEST";
                // Same path rule as SwitchToProd2 with the ".TEST" name, but read in every build.
                bool switchFlagToTest = File.Exists(filePath) || Directory.Exists(filePath);
                ADebug.Log("DDD: switchFlag to TEST = " + switchFlagToTest);
                return switchFlagToTest;
            }
        }
        private static bool SwitchToTest3
        {
            get
            {
                // We need to read .TEST3 flag in root folder inside external path
                string filePath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".TEST3";
                // Same rule with the ".TEST3" name.
                bool switchFlagToTest3 = File.Exists(filePath) || Directory.Exists(filePath);
                ADebug.Log("DDD: switchFlag to TEST3 = " + switchFlagToTest3);
                return switchFlagToTest3;
            }
        }
        private static bool SwitchToTest4
        {
            get
            {
                // We need to read .TEST4 flag in root folder inside external path
                string filePath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".TEST4";
                // Same rule with the ".TEST4" name; each read also logs its result.
                bool switchFlagToTest4 = File.Exists(filePath) || Directory.Exists(filePath);
                ADebug.Log("DDD: switchFlag to TEST4 = " + switchFlagToTest4);
                return switchFlagToTest4;
            }
        }
    }
}
