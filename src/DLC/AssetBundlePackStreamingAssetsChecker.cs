using UnityEngine;

namespace DLC
{
    public static class AssetBundlePackStreamingAssetsChecker
    {
        public static bool AssetPackPresentInStreamingAssets(IAssetBundlePackData data)
        {
            //Using the persistent url would yield a false positive if a previous version of the app had been installed (or
            //upgraded) on the device recently.
            //Hence why the persistent data path is replaced by the streaming assets path.
            string fileName = System.IO.Path.GetFileName(data.url);
            // Only the file name of data.url is kept. For example, "a/b/x.version" is checked as
            // "<streamingAssetsPath>/AssetBundles/x.version".
            string url = Application.streamingAssetsPath + "/AssetBundles/" + fileName;

            // Check if file exist in StreamingAssets
            bool fileExist = System.IO.File.Exists(url);
            return fileExist;
        }
    }
}
