/*
 * Record of a bundle's name, hash and size, plus its own download state.
 */
namespace Zenmetor.AssetBundles
{
	public class AssetBundleInfo
	{
		public string name;
		public string hash;
		public long Size;
		public DownloadManager.Info downloadInfo = new DownloadManager.Info();
	}
}
