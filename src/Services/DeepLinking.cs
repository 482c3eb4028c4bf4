/*
 * Service that, once StartProcessing is called, polls the platform for a deep-link URL each
 * Update, reads its screen and select query values and keeps them as a pending link. Links are
 * ignored during the tutorial or active gameplay, and the platform URL is cleared whether or not
 * it was accepted. A caller checks HaveLink and calls ProcessLink, which reports the link to
 * analytics, dispatches it through the ScreenActions table to the weapon store or campaign screen,
 * and clears it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using static Logging;

namespace Services
{
	public class DeepLinking : Service
	{

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				LoggerSingleton<Logger>.SetLoggerName(typeof(DeepLinking).Name);
			}
		}

		private const string SCREEN_KEY = "screen";
		private const string SELECT_KEY = "select";

		/// <summary>
		/// Maps a screen value to its handler, which receives the select value; other screen values
		/// are logged as errors.
		/// </summary>
		private static Dictionary<string, Action<string>> ScreenActions = new Dictionary<string, Action<string>>
		{
			{ "weapon", OnWeaponLink },
			{ "campaign", OnCampaignLink }
		};

		bool _enabled = false;
		string _screen = null;
		string _select = null;

		public DeepLinking() : base()
		{

		}
		
		public void StartProcessing()
		{
			_enabled = true;
		}
		
		public bool HaveLink
		{
			get
			{
				return _screen != null;
			}
		}

		public void ProcessLink()
		{
			ProcessLink(_screen, _select);
			// Clearing makes each stored link run only once.
			_screen = _select = null;
		}

		
		public override void StartUp()
		{
			base.StartUp();
			Init();		
		}
		
		public override void Update()
		{
			if (!_enabled)
				return;

			CheckForURL();
		}
		
		void Init()
		{
			Logger.Info("-> initialized");
		}
		
		void CheckForURL()
		{
			string url = Zenmetor.DeepLinking.GetURL();
			if (url == null)
				return;

			Logger.Info("-> received url = {0}", url);

			ProcessUrl(url);

			Zenmetor.DeepLinking.Clear();
		}
		
		public void ProcessUrl(string url)
		{
			if (CanReactToDeepLinking() == false)
				return;

			ParseUrl(url);
		}

		void ParseUrl(string url)
		{
			// The fields are the out targets, so a parse overwrites any pending link; with screen
			// but no select, _screen stays set and _select null although parsing reports failure.
			bool parsed = GetLinkFromUrl(url, out _screen, out _select);
			if (parsed)
			{
				Logger.Info("-> received screen = {0}, select = {1}", _screen, _select);
			}
			else
			{
				Logger.Error("Cannot parse url = {0}", url);
			}			
		}

		static bool CanReactToDeepLinking()
		{
			// Before play reference data is loaded, every link is accepted.
			if (Env.play != null && Env.play.reference != null)
			{
				if (Env.tutorial != null)
				{
					Logger.Warn("-> in tutorial, skipping");
					return false;
				}
				
				if (GameplayController.isGameplayActive)
				{
					Logger.Warn("-> in gameplay, skipping");
					return false;
				}
			}
			
			return true;
		}
		
		static void ProcessLink(string screen, string select)
		{
			Logger.Info("-> processing screen = {0}, select = {1}", screen, select);
			
			Env.gameAnalytics.deepLinking.Process(screen, select);
			
			Action<string> action;
			if (ScreenActions.TryGetValue(screen, out action))
			{
				action.Invoke(select);
			}
			else
			{
				Logger.Error("No action for passed screen = {0}", screen);
			}
		}
		
		private static bool IsInMenu()
		{
			return ScreensManager.Exists();
		}
		
		private static void OnWeaponLink(string weaponStoreId)
		{
			Logger.Info("-> store link, weaponStoreId = {0}", weaponStoreId);
			OpenWeaponStoreWithStoreItemId(weaponStoreId);
		}
		
		private static void OpenWeaponStoreWithStoreItemId(string storeItemId)
		{
			// Resolves the store item id, then the weapon, then the store category for its type;
			// each missing step logs and stops before any screen switch.
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(storeItemId);
			if (storeItemRef == null)
			{
				Logger.Error("Cannot find StoreItemRef for id = {0}", storeItemId);
				return;
			}

			PlayerWeaponRef playerWeaponRef = Env.play.reference.Get<PlayerWeaponRef>(storeItemRef.Get_item_id());
			if (playerWeaponRef == null)
			{
				Logger.Error("Cannot find PlayerWeaponRef for id = {0}", storeItemRef.Get_item_id());
				return;
			}

			CategoryRef category = Env.play.GetStoreCategoryForWeaponType(playerWeaponRef.type);
			if (category == null)
			{
				Logger.Error("Cannot find store category for weapon of type {0}", playerWeaponRef.type);
				return;
			}
			
			ScreensManager.Instance.SwitchTo<StoreScreen>((s) =>
				{
					(s as StoreScreen).Init(category.id);
					(s as StoreScreen).Select(playerWeaponRef.id);
				}
			);
		}
		
		private static void OnCampaignLink(string chapterId)
		{
			Logger.Info("-> campaign link, chapterId = {0}", chapterId);
			
			// An unknown chapter id logs and leaves the screen unchanged.
			ChapterRef chapterRef = Env.play.reference.Get<ChapterRef>(chapterId);
			if (chapterRef == null)
			{
				Logger.Error("Cannot find ChapterRef for id = {0}", chapterId);
				return;
			}

			ScreensManager.Instance.SwitchTo<PVECampaignScreen>((s) =>
				{
					(s as PVECampaignScreen).Init(c => c.SelectChapter(chapterRef));
				}
			);
		}
		
		public static bool GetLinkFromUrl(string url, out string screen, out string select)
		{
			bool ok = true;
			Dictionary<string, string> requestParameters = GetRequestParametersFromULR(url);
			// The &= operator still runs both lookups, so both outputs are assigned; both keys
			// must be present for true.
			ok &= requestParameters.TryGetValue(SCREEN_KEY, out screen);
			ok &= requestParameters.TryGetValue(SELECT_KEY, out select);
			return ok;
		}
		
		public static Dictionary<string, string> GetRequestParametersFromULR(string url)
		{
			Dictionary<string, string> requestParameters = new Dictionary<string, string>();

			// For "x?screen=weapon&select=w1" the parts after the first become screen→weapon and
			// select→w1; pieces without "=" are skipped, later duplicates overwrite earlier ones,
			// and values are not URL-decoded.
			string[] parts = url.Split(new char[] { '?', '&' });
			
			// Skip first part - no request params
			for (int i = 1; i < parts.Length; ++i)
			{
				string[] keyValue = parts[i].Split(new char[] { '=' });
				if (keyValue.Length < 2)
					continue;
				requestParameters[keyValue[0]] = keyValue[1];
			}
			return requestParameters;
		}
	}
}
