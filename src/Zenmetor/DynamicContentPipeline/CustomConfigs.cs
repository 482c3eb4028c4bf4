/*
 * Keeps a static list of files to download into local paths. Each entry has either a fixed list of
 * mirror URLs or a key whose name is looked up in A/B data. UrlsOf turns an entry into candidate
 * URLs, Fetch tries them in order through ContentServer, and Save writes the bytes, reporting a
 * full disk as a state rather than an exception. CheckReport collects a state for each file, and
 * Resolver passes caller-supplied retry and fail actions to the OnDownloadingFailed handler.
 * UnregisterAll clears both the list and the handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zenmetor.DynamicContentPipeline
{
	public static class CustomConfigs
	{
		public class CheckReport
		{
			public class FileInfo
			{
				public enum OnlineState
				{
					Skipped,
					Downloaded,
					NotFound,
					DiskOutOfFreeSpace
				}

				public string Filename;
				public OnlineState onlineState;
			}

			public readonly List<FileInfo> Files = new List<FileInfo>();

			/// <summary>
			/// Only NotFound and DiskOutOfFreeSpace count as failures; Skipped and Downloaded do
			/// not, so an empty report is not failed.
			/// </summary>
			public bool Failed
			{
				get { return Files.Any(f => f.onlineState == FileInfo.OnlineState.NotFound || f.onlineState == FileInfo.OnlineState.DiskOutOfFreeSpace); }
			}
		}

		public class Resolver
		{
			public readonly CheckReport checkReport;
			private readonly Action _retry;
			private readonly Action<Exception> _fail;

			public Resolver(CheckReport checkReport, Action retry, Action<Exception> fail)
			{
				this.checkReport = checkReport;
				_retry = retry;
				_fail = fail;
			}

			public void Retry()
			{
				_retry();
			}

			public void Fail(Exception error)
			{
				_fail(error);
			}
		}

		internal class Entry
		{
			public string[] urls;
			public string abKey;
			public string localPath;
		}

		internal static readonly List<Entry> entries = new List<Entry>();

		public static Action<Resolver> OnDownloadingFailed;

		public static void UnregisterAll()
		{
			entries.Clear();
			OnDownloadingFailed = null;
		}

		public static void RegisterDownloadableFile(string[] urls, string localPath)
		{
			entries.Add(new Entry { urls = urls, localPath = localPath });
		}

		public static void RegisterABTestedDownloadableFile(string abKey, string localPath)
		{
			entries.Add(new Entry { abKey = abKey, localPath = localPath });
		}

		internal static string[] UrlsOf(Entry entry, string baseUrl, Dictionary<string, string> abData)
		{
			// Entries from RegisterDownloadableFile have no key, so their fixed list is returned
			// exactly as it was registered.
			if (entry.abKey == null)
			{
				return entry.urls;
			}
			string name;
			// Missing A/B data, a missing key or an empty name gives null rather than an empty
			// array.
			if (abData == null || !abData.TryGetValue(entry.abKey, out name) || string.IsNullOrEmpty(name))
			{
				return null;
			}
			// A name containing a scheme is used as a full URL; otherwise it is joined to baseUrl,
			// so base B and name "x.json" give B + "/x.json".
			return new[] { name.Contains("://") ? name : baseUrl + "/" + name };
		}

		internal static byte[] Fetch(string[] urls)
		{
			// The first non-null response wins and later URLs act only as fallbacks; if every URL
			// fails, the result is null.
			foreach (string url in urls)
			{
				byte[] data = ContentServer.Get(url);
				if (data != null)
				{
					return data;
				}
			}
			return null;
		}

		internal static CheckReport.FileInfo.OnlineState Save(string localPath, byte[] data)
		{
			try
			{
				string folder = Path.GetDirectoryName(localPath);
				// A bare file name has no directory part, so no folder is created and the path is
				// used as given.
				if (!string.IsNullOrEmpty(folder))
				{
					Directory.CreateDirectory(folder);
				}
				File.WriteAllBytes(localPath, data);
				return CheckReport.FileInfo.OnlineState.Downloaded;
			}
			catch (IOException e)
			{
				// Only an IOException that IsDiskFull recognises becomes a state; any other I/O
				// error is rethrown to the caller.
				if (Zenmetor.AssetBundles.IndexInfo.IsDiskFull(e))
				{
					return CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace;
				}
				throw;
			}
		}
	}
}
