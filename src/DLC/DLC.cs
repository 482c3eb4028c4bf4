/*
 * Keeps the set of downloadable asset bundle packs by id, loads them on request and remembers
 * which pack ids have been downloaded in PlayerPrefs. Init merges the provider's pack list with
 * the previous one, reusing pack objects whose state is still valid. Load tries the cache first
 * for packs already downloaded, falls back to a network load, and places each loaded pack on a
 * permanent or temporary list. TryUnloadPacks then trims the permanent list with a configurable
 * limit. SuperPack holds the per-pack records (hash, scenes, base packs, size) read from XML, and
 * SetSuperPackData must run before Init for the provider to see them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DLC;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.AssetBundles;

namespace DLC
{
    public class DLC
    {
        /// <summary>
        /// Copied into the shared DownloadManager.ThreadCount whenever a DLC instance is
        /// constructed.
        /// </summary>
        private const int DOWNLOADING_THREAD_COUNT = 1;
        /// <summary>
        /// PlayerPrefs key whose string value lists downloaded pack ids, each followed by
        /// PACKS_SEPARATOR, for example "a;b;".
        /// </summary>
        private const string PACKS_KEY = "already_downloaded_packs";
        private const char PACKS_SEPARATOR = ';';

        /// <summary>
        /// Reference key for the loaded-pack limit; Init falls back to 15 when the key is missing.
        /// </summary>
        private const string MAX_LOADED_PACKS_KEY = "max_loaded_packs_count";

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC." + typeof(DLC).Name);
            }
        }

        /// <summary>
        /// Null until the first Init, then rebuilt on every Init; every lookup through GetPackById
        /// reads it.
        /// </summary>
        private Dictionary<string, IAssetBundlePack> _packs;
        /// <summary>
        /// Filled from PlayerPrefs in Init and appended to on each first successful load of a pack
        /// id.
        /// </summary>
        private List<string> _downloaded;

        /// <summary>
        /// Packs loaded with temporarily = true; only UnloadTemporarilyLoadedPacks empties it, and
        /// TryUnloadPacks never looks at it.
        /// </summary>
        private List<IAssetBundlePack> _temporarilyLoadedPacks = new List<IAssetBundlePack>();
        /// <summary>
        /// Kept in load order, so TryUnloadPacks meets the earliest-loaded auto-unloadable pack
        /// first.
        /// </summary>
        private List<IAssetBundlePack> _loadedPacks = new List<IAssetBundlePack>();

        private int _maxLoadedPacksCount;
        /// <summary>
        /// Ids that TryUnloadPacks is allowed to unload; rebuilt in Init.
        /// </summary>
        private HashSet<string> _autoUnloadablePacks = new HashSet<string>();

        /// <summary>
        /// Raised once per pack that fails both its cache attempt (if any) and its network attempt.
        /// </summary>
        public event Action<IndexInfo.Error> OnError;

        /// <summary>
        /// Starts empty and is handed to the packs provider on each Init, so data set later takes
        /// effect only at the next Init.
        /// </summary>
        private SuperPack _superPack = SuperPack.Empty;

        public DLC()
        {
            DownloadManager.ThreadCount = DOWNLOADING_THREAD_COUNT;
        }

        public IEnumerable<string> DownloadedPacks
        {
            get { return _downloaded; }
        }

        public void Init(IAssetBundlePacksProvider packsProvider)
        {
            Logger.Info("Init started");

            // Takes a copy of the current packs so Init can reuse pack objects that are still
            // valid after _packs is replaced.
            Dictionary<string, IAssetBundlePack> oldPacks = _packs != null ? new Dictionary<string, IAssetBundlePack>(_packs) : new Dictionary<string, IAssetBundlePack>();
            IEnumerable<IAssetBundlePack> newPacks = packsProvider.GetAssetBundlePacks(_superPack);
            _packs = new Dictionary<string, IAssetBundlePack>();

            if (_packs.Count > 0)
            {
                ADebug.Log("QZT: AssetBundles URL: need to fix");
            }

            
            ADebug.Log("QZT: Config URL: " + Env.ids.abTestingReferenceURL);

            foreach (IAssetBundlePack newPack in newPacks)
            {
                // An existing pack object is kept only when its status is not Unknown and its URL
                // matches the new data, so its load state carries over; a changed URL or an
                // Unknown status takes the new object. If the provider yields an id twice, the
                // later entry overwrites the earlier.
                if (oldPacks.ContainsKey(newPack.id) && oldPacks[newPack.id].status != AssetBundlePack.Status.Unknown && string.Equals(oldPacks[newPack.id].data.url, newPack.data.url))
                {
                    _packs[newPack.id] = oldPacks[newPack.id];
                }
                else
                {
                    _packs[newPack.id] = newPack;
                }
            }

            _downloaded = GetAlreadyDownloadedPacks();

			// Limit used by TryUnloadPacks; with the default of 15, unloading starts once a 16th
			// pack is on the loaded list.
			_maxLoadedPacksCount = Env.play.reference.GetIntOrDefault(MAX_LOADED_PACKS_KEY, 15);

            // Reads Services.DLCFlow and Env.play.reference, so both must be ready before Init
            // runs.
            CollectAutoUnloadablePacks();
            Logger.Info("Init completed");
        }

        /// <summary>
        /// Parses XML bytes into a new SuperPack, replacing the old one; GetPackIdWithScene sees it
        /// at once, while the pack objects see it only after the next Init.
        /// </summary>
        public void SetSuperPackData(byte[] super_pack_data)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(super_pack_data))
            {
                _superPack = SuperPack.CreateFromXML(ms);
            }
        }

        /// <summary>
        /// Replaces every pack still marked Unknown with a fresh AssetBundlePack built from the
        /// same data, then runs the callback synchronously. The loop walks a ToList copy, because
        /// assigning into the dictionary while enumerating its Values would throw.
        /// </summary>
        public void CheckStatusForUnknown(Action onCompleteAction)
        {
            Logger.Info("CheckStatusForUnknown started");

            foreach (var pack in _packs.Values.ToList())
            {
                if (pack.status == AssetBundlePack.Status.Unknown)
                {
                    Logger.Info("CheckStatusFor " + pack.id);

                    _packs[pack.id] = new AssetBundlePack(pack.data);
                }
            }

            if (onCompleteAction != null)
            {
                onCompleteAction();
            }

            Logger.Info("CheckStatusForUnknown completed");
        }

        public void Load(string packId, Action onCompleteAction = null, bool unloadAfterLoad = false, bool temporarily = false)
        {
            Load(new [] { packId }, onCompleteAction, unloadAfterLoad, temporarily);
        }

        /// <summary>
        /// Starts a load for each known id and calls onCompleteAction after the last one succeeds;
        /// with no known ids it completes at once. A pack that finally fails detaches its handlers
        /// and raises OnError without counting down, so the batch callback never runs for that
        /// batch.
        /// </summary>
        public void Load(IEnumerable<string> packIds, Action onCompleteAction, bool unloadAfterLoad = false, bool temporarily = false)
        {
            Logger.Info("Load started");

            Action completeAction = () =>
            {
                if (onCompleteAction != null)
                {
                    onCompleteAction();
                }
            };

            IEnumerable<IAssetBundlePack> loadPacks = GetPacksByIds(packIds);
            // Counter shared by all success handlers of this call; with three packs the callback
            // runs on the third success, whatever the order.
            int packsLeft = loadPacks.Count();

            if (packsLeft == 0)
            {
                completeAction();
                return;
            }

            foreach (var packItem in loadPacks)
            {
                // Per-iteration copy so each pair of handlers refers to its own pack.
                var pack = packItem;
                // Per-pack flag shared by that pack's two handlers; it is cleared once the cache
                // attempt is abandoned, so the network is tried at most once after it.
                var tryCacheFirst = DownloadedPacks.Contains(pack.id);

                // Both handlers are declared before being assigned so each can unsubscribe itself
                // and its partner.
                Action onSuccess = null;
                Action<IndexInfo.Error> onFail = null;

                onSuccess = () =>
                {
                    // A cache load that reports Outdated does not count as success: the pack is
                    // unloaded and reloaded from the network, and this handler runs again when
                    // that load ends.
                    if (tryCacheFirst && pack.status == AssetBundlePack.Status.Outdated)
                    {
                        pack.Unload();
                        tryCacheFirst = false;
                        pack.Load();
                    }
                    else
                    {
                        // Each id is stored once, and the whole list is written back to
                        // PlayerPrefs.
                        if (_downloaded.Contains(pack.id) == false)
                        {
                            _downloaded.Add(pack.id);
                            SaveAlreadyDownloadedPack();
                        }

                        // Placement order: unloadAfterLoad wins over temporarily, and only
                        // otherwise does the pack join the loaded list, without duplicates.
                        if (unloadAfterLoad)
                        {
                            pack.Unload();
                        }
                        else if (temporarily)
                        {
                            _temporarilyLoadedPacks.Add(pack);
                        }
                        else if (!_loadedPacks.Contains(pack))
                        {
                            _loadedPacks.Add(pack);
                        }

                        // Detaching stops later events from the same pack object from running this
                        // batch's handlers again.
                        pack.OnSuccess -= onSuccess;
                        pack.OnFail -= onFail;

                        --packsLeft;

                        if (packsLeft == 0)
                        {
                            completeAction();                   
                        }
                    }
                };
                onFail = (IndexInfo.Error e) =>
                {
                    // A failed cache load gets one more try through a network load; a second
                    // failure is reported.
                    if (tryCacheFirst)
                    {
                        tryCacheFirst = false;
                        pack.Load();
                    }
                    else
                    {
                        pack.OnSuccess -= onSuccess;
                        pack.OnFail -= onFail;

                        OnBundlePackOperationFailed(e);
                    }
                };

                pack.OnSuccess += onSuccess;
                pack.OnFail += onFail;

                if (tryCacheFirst)
                {
                    // The cache load is keyed by the pack's hash from its superPackRecord.
                    pack.LoadFromCache(pack.data.superPackRecord.Hash);
                }
                else
                {
                    pack.Load();
                }
            }
        }

        /// <summary>
        /// Removes the pack from the loaded list only; a pack also on the temporary list stays
        /// there.
        /// </summary>
        private void Unload(IAssetBundlePack pack)
        {
            if (pack != null)
            {
                Logger.Info(pack.id + " -> unload");
                pack.Unload();
                _loadedPacks.Remove(pack);
            }
        }

        /// <summary>
        /// Unloads the first auto-unloadable pack on the loaded list until the count is within the
        /// limit. If none remain it stops early, so the list can stay over the limit. Example:
        /// limit 15, 17 loaded, of which one weapon pack: that pack is unloaded and 16 remain.
        /// </summary>
        public void TryUnloadPacks()
        {
            while (_loadedPacks.Count > _maxLoadedPacksCount)
            {
                var packToUnload = _loadedPacks.FirstOrDefault(p => _autoUnloadablePacks.Contains(p.id));

                if (packToUnload == null)
                {
                    break;
                }

                Unload(packToUnload);
            }
        }

        /// <summary>
        /// An unknown id fails an assertion and yields null; the public getters below use the
        /// result directly.
        /// </summary>
        private IAssetBundlePack GetPackById(string packId)
        {
            IAssetBundlePack foundPack;

            if (_packs.TryGetValue(packId, out foundPack))
            {
                return foundPack;
            }
            
            Assertion.Fail("Couldn't find pack with id = {0}", packId);
            return null;
        }

        /// <summary>
        /// Ids with no pack are dropped, so the result can be shorter than the input.
        /// </summary>
        private IEnumerable<IAssetBundlePack> GetPacksByIds(IEnumerable<string> packIds)
        {
            List<IAssetBundlePack> packs = new List<IAssetBundlePack>();
            foreach (var packId in packIds)
            {
                IAssetBundlePack pack = GetPackById(packId);
                if (pack != null)
                {
                    packs.Add(pack);
                }
            }
            
            return packs;
        }

        public AssetBundlePack.Status GetPackStatus(string packId)
        {
            return GetPackById(packId).status;
        }

        public IndexInfo.Error GetPackErrorState(string packId)
        {
            return GetPackById(packId).error;
        }

        public void UnloadTemporarilyLoadedPacks()
        {
            foreach (var pack in _temporarilyLoadedPacks)
            {
                pack.Unload();
            }
            _temporarilyLoadedPacks.Clear();
        }


        /// <summary>
        /// Returns the first Loading pack in dictionary order, or null when none is loading.
        /// </summary>
        public string GetCurrentlyLoadingPack()
        {
            foreach (var pack in _packs.Values)
            {
                if (pack.status == AssetBundlePack.Status.Loading)
                {
                    return pack.id;
                }
            }

            return null;
        }

        /// <summary>
        /// Averages over the packs now Loading; for two packs at 0.2 and 0.6 the result is 0.4, and
        /// with none loading it is 0.
        /// </summary>
        public float GetLoadingProgress()
        {
            float result = 0f;
            int packsCount = 0;
            foreach (var pack in _packs.Values)
            {
                if (pack.status == AssetBundlePack.Status.Loading)
                {
                    result += GetLoadingProgress(pack.id);
                    packsCount++;
                }
            }

            if (packsCount != 0)
            {
                result /= (float)packsCount;
            }

            return Mathf.Clamp(result, 0f, 1f);
        }

        /// <summary>
        /// A NaN progress reads as 0, and the value is clamped to the range 0 to 1.
        /// </summary>
        public float GetLoadingProgress(string packId)
        {
            IAssetBundlePack pack = GetPackById(packId);
            float progress = pack.loadingProgress;

            if (float.IsNaN(progress))
            {
                progress = 0f;
            }

            return Mathf.Clamp(progress, 0f, 1f);
        }

        public bool IsLoadingFromCache(string packId)
        {
            return GetPackById(packId).isLoadingFromCache;
        }

        /// <summary>
        /// Null when no super pack record lists the scene.
        /// </summary>
        public string GetPackIdWithScene(string scene)
        {
            SuperPack.Record r = _superPack.GetPackRecordWithScene(scene);
            return r != null ? r.Id : null;
        }

        /// <summary>
        /// The scenes, base packs and size below come from the superPackRecord attached to the
        /// pack's data.
        /// </summary>
        public List<string> GetScenesInPack(string packId)
        {
            IAssetBundlePack bundlePack = GetPackById(packId);
            return bundlePack.data.superPackRecord.Scenes;
        }

        public List<string> GetBasePacksForPack(string packId)
        {
            IAssetBundlePack bundlePack = GetPackById(packId);
            return bundlePack.data.superPackRecord.BasePacks;
        }

        public int GetPackSize(string packId)
        {
            IAssetBundlePack bundlePack = GetPackById(packId);
            return bundlePack.data.superPackRecord.Size;
        }

        /// <summary>
        /// Only logs and forwards the error to OnError subscribers.
        /// </summary>
        private void OnBundlePackOperationFailed(IndexInfo.Error error)
        {
            Logger.Info("All packs in load queue were cleared due to load error");

            if (OnError != null)
            {
                OnError(error);
            }
        }

        /// <summary>
        /// Resets every pack and drops the dictionary, so the next Init has no old packs to reuse.
        /// </summary>
        private void Reset()
        {
            if (_packs != null)
            {
                foreach (var pack in _packs.Values)
                {
                    pack.Reset();
                }

                _packs.Clear();
                _packs = null;
            }
        }

        /// <summary>
        /// Returns an empty list when the key is absent. The stored trailing separator means "a;b;"
        /// splits into "a", "b" and an empty entry, which SaveAlreadyDownloadedPack skips on write.
        /// </summary>
        private List<string> GetAlreadyDownloadedPacks()
        {
            List<string> loadedPacks = new List<string>();
            
            if (PlayerPrefs.HasKey(PACKS_KEY))
            {
                loadedPacks = PlayerPrefs.GetString(PACKS_KEY, string.Empty).Split(PACKS_SEPARATOR).ToList();
            }

            return loadedPacks;
        }

        /// <summary>
        /// Rewrites the whole list each time, writing every non-empty id followed by the separator.
        /// </summary>
        private void SaveAlreadyDownloadedPack()
        {
            string packs = string.Empty;

            foreach (var pack in _downloaded)
            {
                if (!string.IsNullOrEmpty(pack))
                {
                    packs += pack + PACKS_SEPARATOR;
                }
            }

            PlayerPrefs.SetString(PACKS_KEY, packs);
        }

        /// <summary>
        /// Auto-unloadable packs are the distinct non-empty pack ids of all player weapon refs,
        /// minus the mandatory packs.
        /// </summary>
        private void CollectAutoUnloadablePacks()
        {
            var mandatoryPacks = Services.DLCFlow.GetMandatoryPacksToLoad();
            var weaponPacks = Env.play.reference
                .GetAll<PlayerWeaponRef>()
                .Select(w => w.pack_id)
                .Where(p => !string.IsNullOrEmpty(p))
                .Except(mandatoryPacks); // we wouldn't like to unload mandatory packs in Load/Unload strategy for tester

            _autoUnloadablePacks = new HashSet<string>(weaponPacks);
        }
    }

    /// <summary>
    /// Collection of per-pack records, serializable with XmlSerializer through its public fields.
    /// </summary>
    public class SuperPack
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC." + typeof(SuperPack).Name);
            }
        }
        
        public class Record
        {
            public string Id;
            public string Hash;
            public List<string> BasePacks;
            public int Size;
            public List<string> Scenes;
        }
        /// <summary>
        /// Public field so XmlSerializer reads and writes it.
        /// </summary>
        public List<Record> Records = new List<Record>();

        /// <summary>
        /// Returns a new instance on each access, so changes to one empty SuperPack do not reach
        /// another.
        /// </summary>
        public static SuperPack Empty { get { return new SuperPack(); } }

        /// <summary>
        /// Keeps the first record for each Id and skips later duplicates, then logs the kept
        /// records.
        /// </summary>
        public static SuperPack CreateFrom(IEnumerable<Record> records)
        {
            SuperPack superPack = new SuperPack();

            foreach (var record in records)
            {
                var rec = record;

                if (superPack.Records.Any(r => r.Id == rec.Id))
                {
                    continue;
                }
                
                superPack.Records.Add(rec);
            }

            superPack.LogRecords();
            return superPack;
        }

        /// <summary>
        /// Deserializes the stream as a SuperPack with XmlSerializer and logs its records.
        /// </summary>
        public static SuperPack CreateFromXML(System.IO.Stream stream)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SuperPack));
            SuperPack superPack = serializer.Deserialize(stream) as SuperPack;

            superPack.LogRecords();

            return superPack;
        }

        public void SaveToXML(System.IO.Stream stream)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SuperPack));
            serializer.Serialize(stream, this);
        }

        /// <summary>
        /// First record whose Scenes list contains the scene, or null.
        /// </summary>
        public Record GetPackRecordWithScene(string scene)
        {
            return Records.Find(r => r.Scenes.Contains(scene));
        }
        
        /// <summary>
        /// Logs one line per record; every record needs non-null BasePacks and Scenes here.
        /// </summary>
        private void LogRecords()
        {
            string message = "Records:\n";
            
            foreach (var record in Records)
            {
                message += string.Format("Id:{0} Hash:{1} Size:{2} BasePacks:[{3}] Scenes:[{4}]\n", record.Id, record.Hash, record.Size, string.Join(",", record.BasePacks.ToArray()), string.Join(",", record.Scenes.ToArray()));
            }

            Logger.Info(message);
        }
    }
}
