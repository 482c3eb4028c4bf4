/*
 * Download progress label for a set of packs. SetItem caches each pack's size in megabytes. Update
 * weights each pack's loading progress by that size. It shows a percentage when every pack loads
 * from cache, and megabytes done over total otherwise.
 */
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadProgressPlate : MonoBehaviour
	{
		public LabelLocalization Label;

		private string[] _packs;
		private float[] _packSizes;

		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void SetItem(params string[] packs)
		{
			_packs = packs;
			_packSizes = (packs.Length > 0) ? new float[packs.Length] : null;

			for (int i = 0; i < packs.Length; ++i)
			{
				if (string.IsNullOrEmpty(packs[i]))
					continue;

                var pack = Env.play.reference.Get<PackRef>(packs[i]);
				// Sizes are converted from bytes, so 5,242,880 becomes 5.0; a blank id leaves its
				// entry at 0.
				_packSizes[i] = (float)pack.size / 1024 / 1024;
			}
		}

		private void Update()
		{
			float progress = 0;
			float total = 0;
			for (int i = 0; i < _packs.Length; ++i)
			{
				if (string.IsNullOrEmpty(_packs[i]))
					continue;

				float pack_progress = Env.dlc.dlc.GetLoadingProgress(_packs[i]);
				// A 2 MB pack at 0.25 and a 6 MB pack at 1.0 give 6.5 of 8, shown as "6.50 /
				// 8.00mb" or as 81%.
				progress += pack_progress * _packSizes[i];
				total += _packSizes[i];
			}

            bool isLoadingFromCache = _packs.All(p => Env.dlc.dlc.IsLoadingFromCache(p));

			if (isLoadingFromCache)
			{
			    // With no packs, All is true and total is 0, which gives 0% instead of a division
			    // by zero.
			    float percent = total != 0 ? (progress/total) : 0;
                Label.nonLocalizedText = string.Format("{0}%", Mathf.RoundToInt(percent * 100));
			}
			else
			{
                Label.nonLocalizedText = string.Format("{0:0.00} / {1:0.00}mb", progress, total);
			}
		}
	}
}
