/*
 * Shows an overlay for a chapter that cannot simply be played: its asset-bundle packs still need
 * loading, it is locked behind a mission, it is a promo, or an early-unlock window is open. Init
 * decides whether the overlay appears, records each pending pack and its size, and fills the
 * texts. UpdateStatus maps the chapter's overall pack status onto the button, loading bar, status
 * label and warning sign. Update polls that status every frame and refreshes the progress label
 * while loading; on a one-second DoRarely interval it also ticks the early-unlock countdown and
 * calls Init again once the unlock time passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.AssetBundles;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using ChapterRef = Zenmetor.ContractKiller3.Model.ChapterRef;

namespace Zenmetor.ContractKiller3
{
	public class ChapterInfoOverlayPlate : MonoBehaviour
	{
		public LabelLocalization Title;
		public LabelLocalization MainText;
		public LabelLocalization StatusLabel;
		public Transform ImageOffset;
		public GameObject LoadingBarPlate;
		public LabelLocalization LocadingLabel;
		public GameObject WarningSign;
		public GameObject Button;
		public LabelLocalization ButtonLabel;
		public GameObject EarlyUnlock;
		public GameObject EarlyUnlockButton;
		public UITimer EarlyUnlockTimer;

		private ChapterRef _chapter;
		/// <summary>
		/// Parallel to _packsSizes: entry i there is the size in megabytes of _packs[i]; both are
		/// rebuilt only when Init shows the overlay, and stay null until then.
		/// </summary>
		private List<string> _packs;
		private List<float> _packsSizes;
		/// <summary>
		/// Last status pushed to the UI; Init resets it to Unknown so the next UpdateStatus call
		/// always repaints.
		/// </summary>
		private AssetBundlePack.Status _status;
		private readonly DoRarely _timerDoRarely = new DoRarely();
		/// <summary>
		/// Starts at -1 so the first measured progress always differs and the label is written at
		/// least once.
		/// </summary>
		private float _cachedProgress;
		private bool _locked;
		private bool _promo;
		private bool _promoEarlyUnlocked;
		private DateTime _timeForUnlock;
		private float _loadingSize;
		/// <summary>
		/// Kept only when Init found a load was needed, and cleared right after it is invoked, so
		/// it fires at most once per Init.
		/// </summary>
		private Action _onDownloaded;

		private void Update()
		{
			if(_promoEarlyUnlocked && _timerDoRarely.DoEvery(1.0f))
			{
				DateTime utcNow = Env.serverTime.UtcNow;
				// Before the unlock time the timer shows whole seconds left; afterwards Init
				// re-evaluates the chapter, which may hide the overlay.
				if(utcNow<=_timeForUnlock)
				{
					var delta=_timeForUnlock-utcNow;
					EarlyUnlockTimer.UpdateTimer((int)delta.TotalSeconds);
				}
				else
				{
					Init(_chapter, null);
				}
			}
			// Nothing is polled until Init has built a non-empty pending-pack list.
			if(_chapter!=null && _packs!=null && _packs.Count>0)
			{
				UpdateStatus(true);
				if(_status==AssetBundlePack.Status.Loading)
				{
					float progress=GetLoadedPathSize();
					if(_cachedProgress!=progress)
					{
						_cachedProgress=progress;
						bool loadingFromCache= _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));
						if(loadingFromCache)
						{
							// Cache loads show a percentage, e.g. 12.5 of 50 MB gives 0.25 and
							// "25%"; a zero total shows "0%" instead of dividing by zero.
							var percent =_loadingSize!=0?progress/_loadingSize:0f ;
							LocadingLabel.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(percent*100));
						}
						else
						{
							// Network loads show megabytes instead, e.g. "12.50 / 50.00mb".
							LocadingLabel.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}mb" , progress,_loadingSize);
						}
					}
				}
			}
		}

		public void Init(ChapterRef chapter,Action onDownloaded)
		{
			gameObject.SetActive(false);
			_chapter=chapter;
			_status=AssetBundlePack.Status.Unknown;
			_cachedProgress=-1;
			var status=chapter.GetStatus();
			// UpToDate and Unloaded both count as present, so only other statuses, and only with
			// asset bundles enabled, require a download.
			bool loadNeeded=Env.props.UseAssetBundles && (status!=AssetBundlePack.Status.UpToDate && status!=AssetBundlePack.Status.Unloaded );
			_locked=!string.IsNullOrEmpty(chapter.unlock_after_mission) && !(Env.play.rules.IsMissionCompleted(chapter.unlock_after_mission));
			_timeForUnlock=chapter.Get_unlock_date_utc();
			_promo=chapter.Get_promo();
			_promoEarlyUnlocked=Env.play.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow,chapter);
			bool earlyUnlockHidden=Env.play.IsChapterEarlyUnlockHidden(chapter);
			EarlyUnlock.SetActive(_promoEarlyUnlocked);
			EarlyUnlockButton.SetActive(!earlyUnlockHidden);
			// Without a pending download the callback is dropped, so UpdateStatus never calls it.
			_onDownloaded= loadNeeded ? onDownloaded : null;
			// Init can run again on the same overlay, so the previous chapter image is removed
			// first.
			ImageOffset.DestroyChilds();
			if(loadNeeded || _locked || _promo || _promoEarlyUnlocked)
			{
				gameObject.SetActive(true);
				// The chapter with the highest order below this one; for the first chapter it is
				// null and the locked message gets an empty region name.
				var prevRegion=Env.play.reference.GetAll<ChapterRef>().Where(c=>c.order<chapter.order).OrderBy(c=>c.order).LastOrDefault();

				Title.nonLocalizedText=Strings.GetString(chapter.lid_episode);
				// Message priority: early unlock, then promo, then mission lock, then plain
				// download.
				if(_promoEarlyUnlocked)
					MainText.nonLocalizedText = Strings.GetString(earlyUnlockHidden ? "LID_REGION_EARLY_UNLOCK_COMING_SOON" : "LID_REGION_EARLY_UNLOCK");
				else if(_promo)
					MainText.nonLocalizedText=Strings.GetString("LID_REGION_COMING_SOON");
				else if(_locked)
					MainText.nonLocalizedText=Strings.GetStringFormat("LID_KILL_TARGET_IN_REGION_TO_PLAY",prevRegion!=null?Strings.GetString(prevRegion.lid_episode):string.Empty);
				else if(loadNeeded)
					MainText.nonLocalizedText=Strings.GetString("LID_DOWNLOAD_REGION_TO_PLAY");

				_packs= new List<string>();
				_packsSizes= new List<float>();
				_loadingSize=0;
				// Only packs not already UpToDate or Unloaded are tracked; each size is divided by
				// 1024*1024, so 5242880 becomes 5 MB.
				foreach(var pack in chapter.packs)
				{
					var pstatus=Env.dlc.dlc.GetPackStatus(pack);
					if(pstatus!=AssetBundlePack.Status.UpToDate && pstatus!=AssetBundlePack.Status.Unloaded)
					{
						var packRef= Env.play.reference.Get<PackRef>(pack);
						_packs.Add(pack);
						_packsSizes.Add(packRef.size/(1024f*1024));
						_loadingSize+=packRef.size;
					}
				}
				// The total is summed unscaled and converted once here, matching the per-pack
				// conversion above.
				_loadingSize=_loadingSize/(1024f*1024);

				if(!string.IsNullOrEmpty(chapter.chapter_image_path))
				{
					var image=chapter.chapter_image_path.LoadAndInstantiate();
					image.PlaceUnder(ImageOffset);
				}
				// Forced repaint, because the chapter's status may equal the Unknown value just
				// stored and a checked update would then skip it.
				UpdateStatus(false);
				if(loadNeeded)
				{
					// If every pending pack is already in the downloaded set, loading starts at
					// once without waiting for a button press.
					bool isDownloaded=_packs.All(p => Env.dlc.dlc.DownloadedPacks.Contains(p));
					if(isDownloaded)
					{
						OnButtonPressed();
					}
				}
				Debug.Log(String.Join(",",_packs.ToArray()));
			}
			else
				gameObject.SetActive(false);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		public void OnButtonPressed()
		{
			// Nav-mesh scenes used by rooms; a pack whose scenes go beyond these is loaded with
			// its nav mesh.
			var persistentScenes=Env.play.reference.GetAll<RoomRef>().Select(r => r.nav_mesh).Distinct().ToList();
			// Pressing again while the chapter is loading does nothing; packs already loading are
			// skipped individually as well.
			if(_status!=AssetBundlePack.Status.Loading)
			{
				for(int i=0; i<_packs.Count; i++)
				{
					var pstatus=Env.dlc.dlc.GetPackStatus(_packs[i]);
					if(pstatus!=AssetBundlePack.Status.UpToDate && pstatus!=AssetBundlePack.Status.Unloaded && pstatus!=AssetBundlePack.Status.Loading)
					{
						var scenesInPack=Env.dlc.dlc.GetScenesInPack(_packs[i]);
						// A null scene list yields false.
						bool includeNavmesh= scenesInPack!=null && scenesInPack.Except(persistentScenes).Count()>0;
						Env.dlc.dlc.Load(_packs[i],null,includeNavmesh,false);
					}
				}
				UpdateStatus(true);
			}
		}

		public void OnEarlyUnlockButtonPressed()
		{
			if(_chapter!=null)
			{
				var storeItemId=_chapter.Get_unlock_store_item_id();
				if(!String.IsNullOrEmpty(storeItemId))
				{
					// After the dialog's callback, the overlay is rebuilt only if the early-unlock
					// window is no longer active.
					EarlyUnlockDialog.Create(_chapter,()=>
					{
						if(!Env.play.rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow,_chapter))
						{
							Init(_chapter, null);
						}
					}, false);
				}
			}
		}

		private float GetLoadedPathSize()
		{
			// Weights each pack's progress by its size, e.g. 10 MB at 0.5 plus 20 MB at 0.25 gives
			// 10 MB, then clamps to 0.._loadingSize.
			float size=0f;
			for(int i=0;i<_packs.Count;i++)
			{
				size+=Env.dlc.dlc.GetLoadingProgress(_packs[i])*_packsSizes[i];
			}
			return Mathf.Clamp(size,0,_loadingSize);
		}

		private void UpdateStatus(bool withCheckLastStatus)
		{
			var packStatus=_chapter.GetStatus();
			// With withCheckLastStatus the UI is repainted only when the status changed; passing
			// false repaints unconditionally.
			if(packStatus!=_status || !withCheckLastStatus)
			{
				_status=packStatus;
				switch(_status)
				{
					case AssetBundlePack.Status.Loading:
						Button.SetActive(false);
						// While an early-unlock window is active, the button, loading bar, status
						// label and warning are kept hidden in every case.
						LoadingBarPlate.SetActive(!_promoEarlyUnlocked);
						StatusLabel.gameObject.SetActive(false);
						WarningSign.SetActive(false);
						break;
					case AssetBundlePack.Status.NotPresent:
					case AssetBundlePack.Status.Outdated:
						Button.SetActive(!_promoEarlyUnlocked);
						// Locked or promo chapters offer a preload instead of a download.
						ButtonLabel.nonLocalizedText= _locked || _promo ? Strings.GetString("LID_PRELOAD"):Strings.GetString("LID_DOWNLOAD");
						LoadingBarPlate.SetActive(false);
						StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
						StatusLabel.nonLocalizedText= _promo ? Strings.GetString("LID_MAP_IS_COMING_SOON_PRELOAD_NOW"):
							_locked ? Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET"):Strings.GetString("LID_MAP_IS_NOT_LOADED_YET");
						WarningSign.SetActive(false);
					break;
				// Unknown is treated as a failure: the button retries, and the label names a full
				// disk if the chapter reports DiskOutOfFreeSpace, else a connection problem.
				case AssetBundlePack.Status.Unknown:
						Button.SetActive(!_promoEarlyUnlocked);
						ButtonLabel.nonLocalizedText= Strings.GetString("LID_RETRY");
						LoadingBarPlate.SetActive(false);
						var errors=_chapter.GetErrors();
						StatusLabel.nonLocalizedText= errors.Contains(IndexInfo.Error.DiskOutOfFreeSpace)
							? Strings.GetString("YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.")
							: Strings.GetString("LID_CHECK_YOUR_CONNECTION");
						StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
						WarningSign.SetActive(!_promoEarlyUnlocked);
					break;
					case AssetBundlePack.Status.Unloaded:
					case AssetBundlePack.Status.UpToDate:
						Button.SetActive(false);
						LoadingBarPlate.SetActive(false);
						StatusLabel.nonLocalizedText= _promo ? Strings.GetString("LID_MAP_IS_COMING_SOON"):Strings.GetString("LID_MAP_IS_NOT_UNLOCKED_YET");
						StatusLabel.gameObject.SetActive(!_promoEarlyUnlocked);
						WarningSign.SetActive(false);
						// Reaching a present status completes the download that Init was waiting
						// for.
						if(_onDownloaded!=null)
						{
							_onDownloaded();
							_onDownloaded=null;
						}
					break;
				}
			}
		}
	}
}
