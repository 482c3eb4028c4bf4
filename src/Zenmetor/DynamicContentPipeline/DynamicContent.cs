/*
 * Runs the dynamic content update: it checks a forced-update file on the configs server, resolves
 * an A/B test and downloads custom config files. Progress, success and failure are reported
 * through static callbacks. StartContentUpdate and CheckForUpdates only queue Update or Check on
 * DownloadManager. Update can stop early through a forced-update handler; otherwise
 * DownloadConfigs ends in Succeed, in Fail, or in a resolver that can queue the download again.
 * Init must set the server root first; without a url, the forced-update check reads nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Zenmetor.ABTesting;
using Zenmetor.AssetBundles;

namespace Zenmetor.DynamicContentPipeline
{
	// ForcedUpdate.xml on the configs server: <ForcedUpdate minVersion="..." recommendedVersion="..." url="..."/>
	public static class DynamicContent
	{
		public enum UpdateOptions
		{
			FromScratch
		}

		public enum CheckOptions
		{
			Immediate
		}

		public enum UpdateScope
		{
			CustomDynamicContent,
			AssetBundles
		}

		public interface ICheckReport
		{
			bool isBinaryObsolete { get; }
			bool isBinaryDeprecated { get; }
			IList<string> newCustomDynamicContent { get; }
		}

		public delegate void AnalyticSender(string name, string st1, string st2, string st3, int? level, int? value, Dictionary<string, string> data);

		private class CheckReport : ICheckReport
		{
			public bool isBinaryObsolete { get; set; }
			public bool isBinaryDeprecated { get; set; }
			public IList<string> newCustomDynamicContent { get; set; }
		}

		public const string FORCED_UPDATE_FILE = "ForcedUpdate.xml";

		private static string _url;
		private static IABTestingResolver _abTestingResolver;
		/// <summary>
		/// Cleared on each exit from an update: a forced-update stop, Succeed or Fail. It stays
		/// true while a download-failure resolver is still pending.
		/// </summary>
		private static bool _inProgress;

		public static Action OnSuccess;
		public static Action<Exception> OnFail;
		public static Action<ForcedUpdateResolver> OnObsoleteForcedUpdate;
		public static Action<ForcedUpdateResolver> OnDeprecatedForcedUpdate;
		public static event Action<ICheckReport> onCheckFinished;
		public static AnalyticSender OnAnalyticSender;

		/// <summary>
		/// Weights of each stage within Progress. ProgressOf divides by their sum, so with 0.5 and
		/// 0.5 the configs stage alone reaches 0.5, and Succeed then sets 1.
		/// </summary>
		public static readonly Dictionary<UpdateScope, float> ProgressMeterSplitting = new Dictionary<UpdateScope, float>
		{
			{ UpdateScope.CustomDynamicContent, 0.5f },
			{ UpdateScope.AssetBundles, 0.5f }
		};

		/// <summary>
		/// Starts as a new default resolution and is replaced only when a resolver returns one.
		/// </summary>
		public static ABTestingResolution ABTestingResolution { get; private set; } = new ABTestingResolution();
		public static float Progress { get; private set; }
		/// <summary>
		/// Becomes true once a forced-update file is fetched and parsed; nothing here resets it.
		/// </summary>
		public static bool forcedUpdateConfirmedOnline { get; private set; }
		public static string forcedUpdateURL { get; private set; }

		public static void Init(string url, IABTestingResolver abTestingResolver)
		{
			// Trailing slashes are trimmed, so file names join with a single '/'.
			_url = url != null ? url.TrimEnd('/') : null;
			_abTestingResolver = abTestingResolver;
		}

		public static bool IsUpdateInProgress()
		{
			return _inProgress;
		}

		/// <summary>
		/// Marks the update as running and resets Progress before queueing Update, so
		/// IsUpdateInProgress is true at once.
		/// </summary>
		public static void StartContentUpdate(UpdateOptions options)
		{
			_inProgress = true;
			Progress = 0f;
			DownloadManager.Enqueue(Update);
		}

		public static void CheckForUpdates(CheckOptions options)
		{
			DownloadManager.Enqueue(Check);
		}

		/// <summary>
		/// An obsolete build consults only OnObsoleteForcedUpdate, and a merely deprecated one
		/// consults OnDeprecatedForcedUpdate. If that handler stops the resolver, the update ends
		/// with neither a success nor a failure callback. A resolver that returns null fails the
		/// update.
		/// </summary>
		private static void Update()
		{
			bool obsolete, deprecated;
			CheckForcedUpdate(out obsolete, out deprecated);
			if ((obsolete && Resolve(OnObsoleteForcedUpdate)) || (!obsolete && deprecated && Resolve(OnDeprecatedForcedUpdate)))
			{
				_inProgress = false;
				return;
			}
			if (_abTestingResolver != null)
			{
				ABTestingResolution resolution = _abTestingResolver.Resolve();
				if (resolution == null)
				{
					Fail(new Exception("A/B testing could not be resolved"));
					return;
				}
				ABTestingResolution = resolution;
			}
			DownloadConfigs();
		}

		/// <summary>
		/// The handler receives a fresh resolver; the result is its stopped flag read after the
		/// call.
		/// </summary>
		private static bool Resolve(Action<ForcedUpdateResolver> handler)
		{
			var resolver = new ForcedUpdateResolver();
			handler.InvokeEvent(resolver);
			return resolver.stopped;
		}

		/// <summary>
		/// For each entry: no urls gives Skipped, urls without data give NotFound, and otherwise
		/// the state returned by Save is recorded. After entry i, Progress is (i+1)/count weighted;
		/// for example, 2 of 4 entries with the default split gives 0.5 * 0.5 / 1 = 0.25.
		/// </summary>
		private static void DownloadConfigs()
		{
			var report = new CustomConfigs.CheckReport();
			var entries = CustomConfigs.entries.ToList();
			for (int i = 0; i < entries.Count; i++)
			{
				var info = new CustomConfigs.CheckReport.FileInfo { Filename = entries[i].localPath };
				string[] urls = CustomConfigs.UrlsOf(entries[i], _url, ABTestingResolution.Data);
				byte[] data = urls != null ? CustomConfigs.Fetch(urls) : null;
				info.onlineState = urls == null ? CustomConfigs.CheckReport.FileInfo.OnlineState.Skipped
					: data == null ? CustomConfigs.CheckReport.FileInfo.OnlineState.NotFound
					: CustomConfigs.Save(entries[i].localPath, data);
				report.Files.Add(info);
				Progress = ProgressOf(UpdateScope.CustomDynamicContent, (i + 1f) / entries.Count);
			}
			if (!report.Failed)
			{
				Succeed();
				return;
			}
			if (CustomConfigs.OnDownloadingFailed == null)
			{
				Fail(new Exception("Downloading of custom configs failed"));
				return;
			}
			// The resolver gets a retry action that queues this method again, and Fail for giving
			// up.
			CustomConfigs.OnDownloadingFailed(new CustomConfigs.Resolver(report, () => DownloadManager.Enqueue(DownloadConfigs), Fail));
		}

		/// <summary>
		/// Fetches every entry like DownloadConfigs but writes nothing. An entry is listed when
		/// data was fetched and the local file is missing or its bytes differ; an empty list is
		/// reported as null. Neither _inProgress nor Progress is touched.
		/// </summary>
		private static void Check()
		{
			var report = new CheckReport();
			bool obsolete, deprecated;
			CheckForcedUpdate(out obsolete, out deprecated);
			report.isBinaryObsolete = obsolete;
			report.isBinaryDeprecated = deprecated;
			var changed = new List<string>();
			foreach (var entry in CustomConfigs.entries)
			{
				string[] urls = CustomConfigs.UrlsOf(entry, _url, ABTestingResolution.Data);
				byte[] data = urls != null ? CustomConfigs.Fetch(urls) : null;
				if (data != null && (!File.Exists(entry.localPath) || !File.ReadAllBytes(entry.localPath).SequenceEqual(data)))
				{
					changed.Add(entry.localPath);
				}
			}
			report.newCustomDynamicContent = changed.Count > 0 ? changed : null;
			onCheckFinished.InvokeEvent(report);
		}

		/// <summary>
		/// Both flags stay false when nothing is fetched or the XML is malformed. Versions compare
		/// as System.Version, and a missing or unparsable one becomes 0.0. For example, build 1.4
		/// with minVersion 1.5 is obsolete, and 1.4 also counts as below 1.4.0.
		/// </summary>
		private static void CheckForcedUpdate(out bool obsolete, out bool deprecated)
		{
			obsolete = deprecated = false;
			byte[] data = _url != null ? ContentServer.Get(_url + "/" + FORCED_UPDATE_FILE) : null;
			if (data == null)
			{
				return;
			}
			var doc = new XmlDocument();
			try
			{
				doc.LoadXml(System.Text.Encoding.UTF8.GetString(data));
			}
			catch (XmlException)
			{
				return;
			}
			XmlElement root = doc.DocumentElement;
			// An absent url attribute gives an empty string.
			forcedUpdateURL = root.GetAttribute("url");
			forcedUpdateConfirmedOnline = true;
			Version current = ParseVersion(Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString);
			obsolete = current < ParseVersion(root.GetAttribute("minVersion"));
			deprecated = current < ParseVersion(root.GetAttribute("recommendedVersion"));
		}

		private static Version ParseVersion(string text)
		{
			Version version;
			return Version.TryParse(text, out version) ? version : new Version(0, 0);
		}

		private static float ProgressOf(UpdateScope scope, float fraction)
		{
			float total = ProgressMeterSplitting.Values.Sum();
			// A non-positive weight total leaves the fraction unweighted.
			return total > 0f ? ProgressMeterSplitting[scope] * fraction / total : fraction;
		}

		private static void Succeed()
		{
			_inProgress = false;
			Progress = 1f;
			Report("success", ABTestingResolution.VariantId);
			OnSuccess.InvokeEvent();
		}

		private static void Fail(Exception error)
		{
			_inProgress = false;
			Report("fail", error.Message);
			OnFail.InvokeEvent(error);
		}

		/// <summary>
		/// Sends nothing when no sender is set; a null detail is sent as "none".
		/// </summary>
		private static void Report(string result, string detail)
		{
			if (OnAnalyticSender != null)
			{
				OnAnalyticSender("DCP_UPDATE", "APP", "DCP_UPDATE", result, null, null, new Dictionary<string, string> { { "detail", detail ?? "none" } });
			}
		}
	}
}
