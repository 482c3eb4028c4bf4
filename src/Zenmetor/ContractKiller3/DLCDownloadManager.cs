/*
 * Shows and tracks the download of a set of asset bundle packs. Static helpers fold the statuses
 * of several packs into the most pressing one through STATUS_PRIORITIES and collect their distinct
 * errors. Init takes the pack ids, starts loading where needed and picks a state. Update then
 * polls for that state, raising the callback when loading stops or when a retry is pressed on the
 * error plate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using DLC;
using Zenmetor.AssetBundles;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadManager : MonoBehaviour
	{
		public DLCDownloadProgressPlate DownloadProgressPlate;
		public DLCDownloadErrorPlate DownloadErrorPlate;

		State _state;
		System.Action _onStateChanged;

		string[] _packs;

		/// <summary>
		/// Earlier entries are more pressing: one NotPresent pack makes the whole set report
		/// NotPresent, even if the rest are UpToDate.
		/// </summary>
		static readonly AssetBundlePack.Status[] STATUS_PRIORITIES = new AssetBundlePack.Status[]
		{
			AssetBundlePack.Status.NotPresent,
			AssetBundlePack.Status.Outdated,
			AssetBundlePack.Status.Loading,
			AssetBundlePack.Status.Unknown,
			AssetBundlePack.Status.Unloaded,
			AssetBundlePack.Status.UpToDate,
		};

		public static AssetBundlePack.Status GetItemPackStatus(PlayerWeaponRef weapon)
		{
			return GetItemPackStatus((IPackRef)weapon);
		}

		public static AssetBundlePack.Status GetItemPackStatus(EntityRef entityRef)
		{
			// References that are not IPackRef count as UpToDate and never need a download.
			if (entityRef is IPackRef) { return GetItemPackStatus(entityRef as IPackRef); }
			return AssetBundlePack.Status.UpToDate;
		}

		public static AssetBundlePack.Status GetItemPackStatus(IPackRef packRef)
		{
			return GetPacksStatus(packRef.pack_id);
		}

		public static AssetBundlePack.Status GetPacksStatus(string packId)
		{
			return GetPacksStatus(new string[] { packId });
		}

		public static AssetBundlePack.Status GetPacksStatus(IEnumerable<string> packIds)
		{
			// With asset bundles off, every pack counts as up to date.
			if (!Env.props.UseAssetBundles)
				return AssetBundlePack.Status.UpToDate;

			// Starting from UpToDate, the lowest priority, makes an empty or all-blank id list
			// report UpToDate.
			AssetBundlePack.Status itemPackStatus = AssetBundlePack.Status.UpToDate;
			foreach (string packId in packIds)
			{
				if (string.IsNullOrEmpty(packId))
					continue;

				AssetBundlePack.Status status = Env.dlc.dlc.GetPackStatus(packId);
				if (GetStatusPriority(status) > GetStatusPriority(itemPackStatus))
				{
					itemPackStatus = status;
				}
			}

			return itemPackStatus;
		}

		static int GetStatusPriority(AssetBundlePack.Status status)
		{
			// Priority is the negated table index, so NotPresent is 0 and UpToDate is -5. For a
			// Loading pack and an UpToDate pack, -2 beats -5 and Loading wins. A status missing
			// from the table gets index -1, so priority 1, above every listed one.
			return -Array.FindIndex<AssetBundlePack.Status>(STATUS_PRIORITIES, s => s == status);
		}

		public static List<IndexInfo.Error> GetPacksErrorState(IEnumerable<string> packIds)
		{
			List<IndexInfo.Error> packsErrors = new List<IndexInfo.Error>();
			if (!Env.props.UseAssetBundles)
				return packsErrors;

			foreach (string packId in packIds)
			{
				if (string.IsNullOrEmpty(packId))
					continue;

				IndexInfo.Error packError = Env.dlc.dlc.GetPackErrorState(packId);
				// Each distinct error is listed once, whatever number of packs report it.
				if (!packsErrors.Contains(packError))
				{
					packsErrors.Add(packError);
				}
			}

			return packsErrors;
		}

		public void Init(Action onStateChanged, params string[] packs)
		{
			_packs = packs;

			// The state is reset and both plates hidden first, so a repeated Init starts from
			// Normal with no plate shown.
			_state = State.Normal;
			_onStateChanged = onStateChanged;

			DownloadProgressPlate.SetVisible(false);
			DownloadErrorPlate.SetVisible(false);

			AssetBundlePack.Status packStatus = GetStatus();
			switch (packStatus)
			{
				// Nothing to download: the state stays Normal and Update does nothing.
				case AssetBundlePack.Status.UpToDate:
					return;
				case AssetBundlePack.Status.NotPresent:
				case AssetBundlePack.Status.Outdated:
				// Missing, outdated or unloaded packs are requested, then the progress plate is
				// shown.
				case AssetBundlePack.Status.Unloaded:
					DownloadItem();
					ShowDownloadableItem();
					break;
				case AssetBundlePack.Status.Loading:
					ShowDownloadableItem();
					break;
				// Unknown is handled as a failure and shows the error plate with retry.
				case AssetBundlePack.Status.Unknown:
					ShowBrokenItem();
					break;
				default:
					Assertion.Fail("packs are in unacceptable state");
					break;
			}
		}

		public AssetBundlePack.Status GetStatus()
		{
			return GetPacksStatus(_packs);
		}

		public List<IndexInfo.Error> GetErrors()
		{
			return GetPacksErrorState(_packs);
		}

		private void ShowDownloadableItem()
		{
			_state = State.Downloading;
			DownloadProgressPlate.SetVisible(true);
			DownloadProgressPlate.SetItem(_packs);
		}

		private void ShowBrokenItem()
		{
			_state = State.Error;
			DownloadErrorPlate.SetVisible(true);
			// The message depends on whether any pack reports DiskOutOfFreeSpace; otherwise a
			// connection hint is shown.
			DownloadErrorPlate.SetErrorLabel(GetErrors().Contains(Zenmetor.AssetBundles.IndexInfo.Error.DiskOutOfFreeSpace) ? "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN." : "LID_CHECK_YOUR_CONNECTION");
			// Clearing the retry flag here discards any press from an earlier error.
			DownloadErrorPlate.Init();
		}

		private void UpdateDownloadableItem()
		{
			if (GetStatus() != AssetBundlePack.Status.Loading)
			{
				// _state is not changed here, so the callback is raised on every frame while the
				// status stays outside Loading.
				_onStateChanged.InvokeEvent();
			}
		}

		private void UpdateBrokenItem()
		{
			if (DownloadErrorPlate.RetryPressed)
			{
				// Switching to Downloading makes this run once per press. The flag itself is only
				// reset by the next ShowBrokenItem.
				_state = State.Downloading;
				DownloadItem();
				_onStateChanged.InvokeEvent();
			}
		}

		private void DownloadItem()
		{
			foreach (string packId in _packs)
			{
				if (string.IsNullOrEmpty(packId))
					continue;

				AssetBundlePack.Status status = Env.dlc.dlc.GetPackStatus(packId);
				// Packs that are current or already loading are skipped, so no second load starts
				// for them.
				if (status != AssetBundlePack.Status.UpToDate && status != AssetBundlePack.Status.Loading)
				{
					Env.dlc.dlc.Load(packId);
				}
			}
		}

		enum State
		{ 
			Normal,
			Downloading,
			Error
		}

		private void Update()
		{
			switch (_state)
			{
			case State.Normal:
				break;
			case State.Downloading:
				UpdateDownloadableItem();
				break;
			case State.Error:
				UpdateBrokenItem();
				break;
			}
		}
	}
}
