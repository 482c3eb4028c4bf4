/*
 * Tracks one downloadable bundle pack through an IndexInfo obtained for its url, moving a Status
 * value as cache loads and downloads finish. LoadFromCache and Load each attach their own set of
 * IndexInfo handlers before starting work, and the completion paths detach them before raising
 * OnSuccess or OnFail. A cache load compares the cached content hash with a supplied online hash
 * to choose between UpToDate and Outdated. Load skips the network when already UpToDate and
 * otherwise downloads. Reset drops all subscriptions and the data, after which the pack is not
 * usable.
 */
using System;

using Zenmetor.AssetBundles;
using Zenmetor.Platform;

using UnityEngine;

namespace DLC
{
    public class AssetBundlePack : IAssetBundlePack
    {
        /// <summary>
        /// Load and the failure handlers set Unknown, the cache path sets NotPresent, UpToDate or
        /// Outdated, and Unload moves UpToDate or Outdated to Unloaded.
        /// </summary>
        public enum Status
        {
            Unknown,
            NotPresent,
            Outdated,
            Unloaded,
            UpToDate,
            Loading
        }

        private IAssetBundlePackData _data;

        private IndexInfo _indexInfo;

        private Status _status;

        private DateTime _startTime;

        /// <summary>
        /// Hash passed to LoadFromCache; null means any cached content counts as up to date.
        /// </summary>
        private string _onlineHash = null;

        private IndexInfo.Error _error;

        public event Action OnSuccess;
        public event Action<IndexInfo.Error> OnFail;

        public AssetBundlePack(IAssetBundlePackData data)
        {
            _data = data;
            _status = Status.NotPresent;
            _error = IndexInfo.Error.None;

            CreateIndexInfo();
        }

        public string id
        {
            get
            {
                return _data.id;
            }
        }

        public Status status
        {
            get
            {
                return _status;
            }
        }

        public IndexInfo.Error error
        {
            get
            {
                return _error;
            }
        }

        public IAssetBundlePackData data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// True after LoadFromCache(string), false after Load(); it is not cleared when a load
        /// finishes.
        /// </summary>
        public bool isLoadingFromCache
        {
            get;
            private set;
        }

        public float loadingProgress
        {
            get
            {
                return GetLoadingProgress();
            }
        }

        public void LoadFromCache(string onlineHash)
        {
            Logger.Info("{0} -> load from cache started", _data.id);

            _status = Status.Loading;
            _error = IndexInfo.Error.None;
            // Kept for OnLoadFromCacheSucceeded, which compares it with the cached ContentHash.
            _onlineHash = onlineHash;

            isLoadingFromCache = true;
            LoadFromCache();
        }

        public void Load()
        {
            Logger.Info("{0} -> load started\nurl = {1}, status={2}", _data.id, _data.url, _status);

            isLoadingFromCache = false;

            // An UpToDate pack reports success at once, with no network request, analytics event
            // or status change.
            if (_status != Status.UpToDate)
            {
                // Without a connection the request fails as VersionNotFound; Fail runs before the
                // status becomes Unknown, so OnFail listeners still see the previous status.
                if (Networking.connectionStatus == Networking.InternetConnectionStatus.Offline 
                	|| Networking.connectionStatus == Networking.InternetConnectionStatus.None)
                {
                    Fail(IndexInfo.Error.VersionNotFound);
                    _status = Status.Unknown;
                    return;
                }

                Download();
            }
            else
            {
                Success();
                return;
            }

            _startTime = DateTime.UtcNow;
            Env.gameAnalytics.BUNDLES_START(_data.url);

            _status = Status.Loading;
            _error = IndexInfo.Error.None;
        }

        public void Unload()
        {
            // Other statuses have nothing loaded to release, so the call is ignored.
            if (_status == Status.UpToDate || _status == Status.Outdated)
            {
                _indexInfo.UnloadAll(true);
                _status = Status.Unloaded;
            }
        }

        public void Reset()
        {
            // Detaches every handler this class may have attached, so later IndexInfo callbacks no
            // longer reach this instance; with _data and _indexInfo null, no other member should
            // be called afterwards.
            ResetIndexInfo();
            OnSuccess = null;
            OnFail = null;
            _data = null;
        }

        private void OnLoadFromCacheSucceeded(bool wasUpdated)
        {
            // Example: an online hash "abc" with cached ContentHash "abc" gives UpToDate, while
            // any other cached hash gives Outdated.
            _status = _onlineHash == null || _onlineHash == _indexInfo.ContentHash
                    ? Status.UpToDate 
                    : Status.Outdated
            ;
            _error = IndexInfo.Error.None;

            OnLoadFromCacheFinished();

            Success();
        }

        private void OnLoadFromCacheFailed(IndexInfo.Error error)
        {
            _status = Status.NotPresent;
            _error = error;

            OnLoadFromCacheFinished();

            Fail(error);
        }

        private void OnLoadFromCacheFinished()
        {
            Logger.Info("{0} -> load from cache finished, status = {1}", _data.id, _status);

            // Detaching here keeps a later Load, which reuses the same IndexInfo, from also
            // triggering the cache handlers.
            _indexInfo.onFail -= OnLoadFromCacheFailed;
            _indexInfo.onSuccess -= OnLoadFromCacheSucceeded;
        }

        private void OnLoadSucceeded(bool wasUpdated)
        {
            Logger.Info("{0} -> load succeeded, wasUpdated = {1}", _data.id, wasUpdated);

            _status = Status.UpToDate;
            OnDownloadingFinished();
            Success();

            Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
        }

        private void OnFailed(IndexInfo.Error error)
        {
            Logger.Error("{0} -> failed, error = {1}", _data.id, error);

            _status = Status.Unknown;
            OnDownloadingFinished();
            Fail(error);

            Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
        }

        private void OnDownloadingFailed(IndexInfo.Resolver res)
        {
            Logger.Error("{0} -> on downloading failed, error = {1}", _data.id, res.error);

            // VersionNotFound with an established connection asks the resolver to fall back and
            // keeps the handlers attached; VersionNotFound offline, BundleNotFound and
            // DiskOutOfFreeSpace end the download as failed; None retries; any other error value
            // takes no action here.
            switch (res.error)
            {
            case IndexInfo.Error.VersionNotFound:
                if (Env.telbeto.IsConnectionEstablished())
                {
                    res.Fallback();
                }
                else
                {
                    OnDownloadingFinished();
                    res.Fail();
                    Fail(res.error);
                    _status = Status.Unknown;
                    Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
                }
                break;
            case IndexInfo.Error.BundleNotFound:
            case IndexInfo.Error.DiskOutOfFreeSpace:
                OnDownloadingFinished();
                res.Fail();
                _status = Status.Unknown;
                Fail(res.error);
                Env.gameAnalytics.BUNDLES_END(_startTime, _indexInfo);
                break;
            case IndexInfo.Error.None:
                res.Retry();
                break;
            }
        }

        /// <summary>
        /// Shared by the success, failure and give-up paths of Download and by ResetIndexInfo.
        /// </summary>
        private void OnDownloadingFinished()
        {
            _indexInfo.onSuccess -= OnLoadSucceeded;
            _indexInfo.onFail -= OnFailed;
            _indexInfo.onDownloadingFailed -= OnDownloadingFailed;
        }

        private void CreateIndexInfo()
        {
            _indexInfo = AssetBundles.GetOrCreateIndex(new string[] { _data.url });
        }

        private void ResetIndexInfo()
        {
            if (_indexInfo != null)
            {
                OnDownloadingFinished();
                _indexInfo.onFail -= OnLoadFromCacheFailed;
                _indexInfo.onSuccess -= OnLoadFromCacheSucceeded;
            }
            _indexInfo = null;
        }

        private void Success()
        {
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        private void Fail(IndexInfo.Error error)
        {
            // _error is set before listeners run so they can read it through the error property.
            _error = error;

            if (OnFail != null)
            {
                OnFail(error);
            }
        }

        private void LoadFromCache()
        {
            // Handlers are attached before the call so a result raised during LoadFromCache is not
            // missed.
            _indexInfo.onFail += OnLoadFromCacheFailed;
            _indexInfo.onSuccess += OnLoadFromCacheSucceeded;
            _indexInfo.LoadFromCache();
        }

        private void Download()
        {
            _indexInfo.onSuccess += OnLoadSucceeded;
            _indexInfo.onFail += OnFailed;
            _indexInfo.onDownloadingFailed += OnDownloadingFailed;
            _indexInfo.LoadFromCacheOrDownload();
        }

        private float GetLoadingProgress()
        {
            float progress = 0f, maxSize = 0f;

            Zenmetor.AssetBundles.DownloadManager.Info indexDownloadingInfo = _indexInfo.IndexDownloadInfo;

            if (indexDownloadingInfo != null)
            {
                foreach (Zenmetor.AssetBundles.AssetBundleInfo bundle in _indexInfo.assetBundleInfo)
                {
                    float size = bundle.Size;

                    // Each bundle's progress is weighted by its size: sizes 100 and 300 at 0.5 and
                    // 1.0 give (50 + 300) / 400 = 0.875; progress stays 0 until the index download
                    // info exists.
                    progress += bundle.downloadInfo.ReceivingProgress * size;
                    maxSize += size;
                }
            }

            // With no bundles or all sizes zero the result is 0 rather than a division by zero;
            // Clamp01 keeps it in [0, 1].
            return maxSize > 0f
                 ? Mathf.Clamp01(progress / maxSize)
                 : 0f;
        }

        public class Logger : LoggerSingleton<AssetBundlePack.Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.AssetBundlePack");
            }
        }
    }
}
