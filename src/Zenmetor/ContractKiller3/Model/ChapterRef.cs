/*
 * Chapter reference entry with ordering, pack and episode data, localization ids, unlock
 * conditions and display settings. A few fields are read through Get_ methods that call
 * GetOverrideOrDefault with the field's name as key and the field value as default. CacheReference
 * checks that pack_id is set and that name_color is a color string. The packs property builds the
 * chapter's asset bundle pack list on first read and keeps it. It starts from pack_id, adds the
 * packs holding its missions' rooms and their base packs, and GetStatus and GetErrors hand that
 * list to DLCDownloadManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
	public class ChapterRef : EntityRef, IPackRef
	{
		public int				order;
		public string			pack_id	{ get; set; }
		public int				episode_id;
		public string			lid_episode;
		public string			lid_main_text;
		public string			lid_size_text;
		public string			lid_content_text;
		public string			lid_badge_text;
		public bool				promo;
		public DateTime			unlock_date_utc;
		public string			unlock_store_item_id;
		public string			unlock_after_mission { get; set; }
		public string			chapter_image_path;
		public string			chapter_prefab_path;
		public string			name_color;	// must be a string containing RRGGBBAA

		public string Get_lid_badge_text()
		{
			return GetOverrideOrDefault("lid_badge_text", lid_badge_text);
		}

		public bool Get_promo()
		{
			return GetOverrideOrDefault("promo", promo);
		}

		public DateTime Get_unlock_date_utc()
		{
			return GetOverrideOrDefault("unlock_date_utc", unlock_date_utc);
		}

		public string Get_unlock_store_item_id()
		{
			return GetOverrideOrDefault("unlock_store_item_id", unlock_store_item_id);
		}

		/// <summary>
		/// Base caching runs first so id is set for the assertion messages.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			Assertion.Check(!string.IsNullOrEmpty(pack_id), "Chapter \"" + id + "\" has no pack_id!");
			Assertion.Check(UIUtil.IsColorString(name_color), "Chapter \"" + id + "\" has wrong name_color!");
		}

		/// <summary>
		/// Stays null until packs is first read, and is never rebuilt after that.
		/// </summary>
		private List<string> _packs;
		public List<string> packs
		{
			get
			{
				if (_packs == null)
				{
					CachePacks();
				}
				return _packs;
			}
		}

		public DLC.AssetBundlePack.Status GetStatus()
		{
			return DLCDownloadManager.GetPacksStatus(packs);
		}

		public List<Zenmetor.AssetBundles.IndexInfo.Error> GetErrors()
		{
			return DLCDownloadManager.GetPacksErrorState(packs);
		}

		/// <summary>
		/// Reads room_wave_sets, which MissionRef.Refresh fills, so reading packs before the
		/// chapter's missions are refreshed can cache a list without their room packs.
		/// </summary>
		private void CachePacks()
		{
			// pack_id may list several ids, so "a,b" starts the set as {a, b}; the set drops
			// repeats.
			HashSet<string> neededPacks = new HashSet<string>(pack_id.Split(",".ToCharArray()));
			// Only missions of this chapter that are not extra_dlc count, and each room prefab is
			// looked up once.
			var usedPrefabPaths = reference.GetAll<MissionRef>()
				.Where(m => m.chapter_id == id && !m.extra_dlc)
				.SelectMany(m => m.room_wave_sets.Select(r=>r.Room)).Distinct();

			DLC.DLC dlc = Env.dlc.dlc;
			// pack ids
			foreach (string prefabPath in usedPrefabPaths)
			{
				string packIdWithScene = dlc.GetPackIdWithScene(prefabPath);
				// Rooms with no pack scene give an empty id and are skipped.
				if (!String.IsNullOrEmpty(packIdWithScene) && !neededPacks.Contains(packIdWithScene))
				{
					neededPacks.Add(packIdWithScene);
				}
			}

			// Add any base packs needed by our needed packs
			foreach (string pack in neededPacks.ToList())
			{
				List<string> basePacksForPack = dlc.GetBasePacksForPack(pack);
				if (basePacksForPack != null)
				{
					basePacksForPack.ForEach(b => neededPacks.Add(b));
				}
			}

			_packs = neededPacks.ToList();
			// Every collected pack id must exist as a PackRef.
			foreach (string packId in _packs)
			{
				Assertion.Check(reference.Find<PackRef>(packId) != null,
					"Can't find pack for chapter:(" + id + ") with id:(" + packId + ")");
			}
		}
	}
}
