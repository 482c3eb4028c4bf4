/*
 * Loads a pack of bundles described by an index file, either straight from the local cache or by
 * downloading the index and any bundles whose cached copy doesn't match, then reports the outcome
 * through onSuccess or onFail. LoadFromCache and LoadFromCacheOrDownload only mark the index
 * Loading and queue LoadCached or Download on DownloadManager, so the work starts on a later
 * frame. Both paths call Parse to rebuild the bundle list and end in Finish. A download failure
 * goes first to an onDownloadingFailed handler if one is subscribed, and fails at once otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zenmetor.AssetBundles
{
	// Index file (".version"): lines "buildTag=<tag>" and "<bundle name> [<size> [<sha1>]]"; bundles lie beside it. A bundle
	// given without its size is not versioned: a download fetches it again, a load from the cache takes the cached one.
	public class IndexInfo
	{
		public enum Error
		{
			None,
			VersionNotFound,
			BundleNotFound,
			DiskOutOfFreeSpace
		}

		public enum State
		{
			None,
			Loading,
			Succeeded,
			Failed
		}

		public enum Source
		{
			None,
			Cache,
			Online
		}

		/// <summary>
		/// Handed to onDownloadingFailed, and the index stays Loading until one of its methods is
		/// called: Retry and Fallback queue a fresh Download or LoadCached, and Fail ends with the
		/// stored error.
		/// </summary>
		public class Resolver
		{
			private readonly IndexInfo _index;

			public Error error { get; private set; }

			public Resolver(IndexInfo index, Error error)
			{
				_index = index;
				this.error = error;
			}

			public void Retry()
			{
				DownloadManager.Enqueue(_index.Download);
			}

			public void Fallback()
			{
				DownloadManager.Enqueue(_index.LoadCached);
			}

			public void Fail()
			{
				_index.Finish(error);
			}
		}

		private readonly string[] _urls;
		private List<AssetBundleInfo> _bundles = new List<AssetBundleInfo>();

		public event Action<bool> onSuccess;
		public event Action<Error> onFail;
		public event Action<Resolver> onDownloadingFailed;

		public State state { get; private set; }
		public Source source { get; private set; }
		public string ContentHash { get; private set; }
		public string PreviouslyCachedContentHash { get; private set; }
		public string BuildTag { get; private set; }
		public DownloadManager.Info IndexDownloadInfo { get; private set; }
		public bool isLoaded { get; private set; }

		public IEnumerable<AssetBundleInfo> assetBundleInfo
		{
			get { return _bundles; }
		}

		public IndexInfo(string[] urls)
		{
			_urls = urls;
		}

		private string Name
		{
			// The first URL's file name without extension names the cache folder and the index
			// file: a first URL ending in "packs/main.version" gives cachePath/main/main.version.
			get { return Path.GetFileNameWithoutExtension(_urls[0].TrimEnd('/')); }
		}

		private string CacheFolder
		{
			get { return Path.Combine(AssetBundles.cachePath, Name); }
		}

		private string CachedIndexPath
		{
			get { return Path.Combine(CacheFolder, Name + ".version"); }
		}

		public void LoadFromCache()
		{
			state = State.Loading;
			DownloadManager.Enqueue(LoadCached);
		}

		public void LoadFromCacheOrDownload()
		{
			state = State.Loading;
			DownloadManager.Enqueue(Download);
		}

		// The cached file of a bundle of this loaded index, or null.
		internal string LoadedBundlePath(string name)
		{
			return isLoaded && _bundles.Any(bundle => bundle.name == name) ? Path.Combine(CacheFolder, name) : null;
		}

		public void UnloadAll(bool unloadAllLoadedObjects)
		{
			isLoaded = false;
		}

		private void LoadCached()
		{
			byte[] index = File.Exists(CachedIndexPath) ? File.ReadAllBytes(CachedIndexPath) : null;
			if (index == null)
			{
				Finish(Error.VersionNotFound);
				return;
			}
			Parse(index);
			foreach (AssetBundleInfo bundle in _bundles)
			{
				string path = Path.Combine(CacheFolder, bundle.name);
				// Only the size is checked here, and only when the index gives one; hashes are
				// compared only in Download.
				if (!File.Exists(path) || (bundle.Size >= 0 && new FileInfo(path).Length != bundle.Size))
				{
					Finish(Error.BundleNotFound);
					return;
				}
				bundle.downloadInfo.cacheStatus = DownloadManager.Info.CacheStatus.AlreadyCached;
				bundle.downloadInfo.ReceivingProgress = 1f;
			}
			source = Source.Cache;
			Finish(Error.None, false);
		}

		private void Download()
		{
			// Read before the new index overwrites it, so it can be compared with ContentHash once
			// parsing is done.
			PreviouslyCachedContentHash = File.Exists(CachedIndexPath) ? Hash(File.ReadAllBytes(CachedIndexPath)) : null;
			byte[] index = null;
			// URLs are tried in order and the first non-null reply wins; IndexDownloadInfo ends up
			// describing that URL, or the last one tried if every one fails.
			foreach (string url in _urls)
			{
				IndexDownloadInfo = new DownloadManager.Info { url = url };
				index = DownloadManager.Download(IndexDownloadInfo);
				if (index != null)
				{
					break;
				}
			}
			if (index == null)
			{
				DownloadFailed(Error.VersionNotFound);
				return;
			}
			Parse(index);
			bool updated = false;
			try
			{
				Directory.CreateDirectory(CacheFolder);
				// Bundles are fetched from beside the index that answered:
				// ".../packs/main.version" gives the base ".../packs/".
				string baseUrl = IndexDownloadInfo.url.Substring(0, IndexDownloadInfo.url.LastIndexOf('/') + 1);
				foreach (AssetBundleInfo bundle in _bundles)
				{
					string path = Path.Combine(CacheFolder, bundle.name);
					// With a hash, the cached file's SHA-1 must match it; otherwise only its
					// length is compared with Size.
					if (File.Exists(path) && (bundle.hash == null ? new FileInfo(path).Length == bundle.Size : Hash(File.ReadAllBytes(path)) == bundle.hash))
					{
						bundle.downloadInfo.cacheStatus = DownloadManager.Info.CacheStatus.AlreadyCached;
						bundle.downloadInfo.ReceivingProgress = 1f;
						continue;
					}
					bundle.downloadInfo.url = baseUrl + bundle.name;
					byte[] data = DownloadManager.Download(bundle.downloadInfo);
					if (data == null)
					{
						DownloadFailed(Error.BundleNotFound);
						return;
					}
					File.WriteAllBytes(path, data);
					bundle.downloadInfo.cacheStatus = DownloadManager.Info.CacheStatus.JustCached;
					updated = true;
				}
				// Written only after every bundle is stored, so a failure part-way leaves the
				// previously cached index in place.
				File.WriteAllBytes(CachedIndexPath, index);
			}
			catch (IOException e)
			{
				// Only a full disk becomes an Error; any other IOException propagates out of the
				// queued job.
				if (IsDiskFull(e))
				{
					DownloadFailed(Error.DiskOutOfFreeSpace);
					return;
				}
				throw;
			}
			source = Source.Online;
			Finish(Error.None, updated);
		}

		private void DownloadFailed(Error error)
		{
			if (onDownloadingFailed != null)
			{
				onDownloadingFailed(new Resolver(this, error));
			}
			else
			{
				Finish(error);
			}
		}

		private void Finish(Error error, bool wasUpdated = false)
		{
			if (error != Error.None)
			{
				state = State.Failed;
				onFail.InvokeEvent(error);
				return;
			}
			state = State.Succeeded;
			isLoaded = true;
			// wasUpdated is true only when Download wrote at least one bundle.
			onSuccess.InvokeEvent(wasUpdated);
		}

		private void Parse(byte[] index)
		{
			ContentHash = Hash(index);
			BuildTag = null;
			_bundles = new List<AssetBundleInfo>();
			// Lines are trimmed, so CRLF endings work, and blank lines give no parts and are
			// skipped. "ui.bundle 2048 ABCD" becomes name ui.bundle, Size 2048 and hash "abcd"; a
			// non-numeric size makes long.Parse throw.
			foreach (string raw in Encoding.UTF8.GetString(index).Split('\n'))
			{
				string line = raw.Trim();
				if (line.StartsWith("buildTag="))
				{
					BuildTag = line.Substring("buildTag=".Length);
					continue;
				}
				string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 1)
				{
					// The hash is lowercased because Hash emits lowercase hex; a missing size is
					// stored as -1.
					_bundles.Add(new AssetBundleInfo { name = parts[0], Size = parts.Length > 1 ? long.Parse(parts[1]) : -1, hash = parts.Length > 2 ? parts[2].ToLowerInvariant() : null });
				}
			}
		}

		private static string Hash(byte[] data)
		{
			using (var sha = SHA1.Create())
			{
				return string.Concat(sha.ComputeHash(data).Select(b => b.ToString("x2")));
			}
		}

		internal static bool IsDiskFull(IOException e)
		{
			const int ERROR_DISK_FULL = 0x70, ERROR_HANDLE_DISK_FULL = 0x27, ENOSPC = 28;
			// Compares the low 16 bits of HResult with the two named Windows disk-full codes and
			// the ENOSPC value.
			int code = e.HResult & 0xFFFF;
			return code == ERROR_DISK_FULL || code == ERROR_HANDLE_DISK_FULL || code == ENOSPC;
		}
	}
}
