/*
 * Builds one downloadable pack per super-pack record, pointing each at a .version file under a
 * bundles location read from a copy of the resolved A/B testing data. The location comes from the
 * first matching key and has its platform token substituted before each record id is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenmetor.DynamicContentPipeline;
using static Zenmetor.DynamicContentPipeline.DynamicContent;

namespace DLC
{
    public class ABTestingPacksProvider : IAssetBundlePacksProvider
    {
        public class Logger : LoggerSingleton<ABTestingPacksProvider.Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.ABTestingPacksProvider");
            }
        }

        /// <summary>
        /// Token in the configured location that ApplyPlatform replaces with
        /// ContentLayout.platformDirectory.
        /// </summary>
        private const string PLATFORM = "__platform__";

        private readonly string[] BUNDLES_PATH_KEY_VARIANTS = new string[]
        {
            "__base_url__",
            "bundles"
        };

        public List<IAssetBundlePack> GetAssetBundlePacks(SuperPack superPack)
        {
            List<IAssetBundlePack> allAssetBundlePacks = new List<IAssetBundlePack>();

            var abTesting = new Dictionary<string, string>(ABTestingResolution.Data);

            // Keys are tried in array order, so "__base_url__" wins over "bundles" when both
            // exist; if neither exists the chain yields null.
            string bundlesLocationPath = BUNDLES_PATH_KEY_VARIANTS.SkipWhile(k => !abTesting.ContainsKey(k)).Take(1).Select(k => abTesting[k]).FirstOrDefault();

            Assertion.Check(bundlesLocationPath != null, "Can't find bundles path in ABTesting.xml");

            bundlesLocationPath = ApplyPlatform(bundlesLocationPath);

            foreach (SuperPack.Record record in superPack.Records)
            {
                string moduleName = record.Id;
                // For a location "base/Android" and record id "weapons" this gives
                // "base/Android/weapons.version".
                string url = bundlesLocationPath + "/" + moduleName + ".version";

                AssetBundlePackData data = new AssetBundlePackData(moduleName, url, record);
                allAssetBundlePacks.Add(new AssetBundlePack(data));

                Logger.Info("{0}", data);
            }

            return allAssetBundlePacks;
        }

        private static string ApplyPlatform(string url)
        {
            return url.Replace(PLATFORM, ContentLayout.platformDirectory);
        }
    }
}
