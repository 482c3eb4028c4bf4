/*
 * Contracts for downloadable asset bundle packs. A pack loads either from cache, keyed by an
 * online hash, or through Load, and it reports status and progress. It then raises success or a
 * typed error, and a provider builds the packs that belong to a super pack.
 */
using System;
using System.Collections.Generic;

namespace DLC
{
	public interface IAssetBundlePack
	{
		event Action OnSuccess;
		event Action<Zenmetor.AssetBundles.IndexInfo.Error> OnFail;
		void LoadFromCache(string onlineHash);
		void Load();
		void Unload();
		void Reset();
		string id { get; }
		IAssetBundlePackData data { get; }
		AssetBundlePack.Status status { get; }
		Zenmetor.AssetBundles.IndexInfo.Error error { get; }
		bool isLoadingFromCache { get; }
		float loadingProgress { get; }
	}

	public interface IAssetBundlePackData
	{
		string id { get; }
		string url { get; }
		SuperPack.Record superPackRecord { get; }
	}

	public interface IAssetBundlePacksProvider
	{
		List<IAssetBundlePack> GetAssetBundlePacks(SuperPack superPack);
	}
}
