/*
 * Shows a store item's small icon, loading it from an asset bundle when one is configured.
 * RefreshIcon clears the children and then either instantiates the real icon or shows a
 * placeholder with a small loading indicator. The placeholder, the related weapon type's icon, is
 * used when the bundle is not ready or the icon fails to load, and the bundle is requested. The
 * component's enabled flag acts as a retry switch: it is on only while the real icon is missing.
 * That lets Update poll the bundle status every half second and call RefreshIcon again. Weapon
 * parts get a puzzle overlay drawn above the icon.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class StoreItemIcon : MonoBehaviour {
        /// <summary>
        /// Local position of the puzzle overlay inside the icon.
        /// </summary>
        private readonly Vector3 CRAFT_PUZZLE_POS = new Vector3(145, -18, 0);
        private StoreItemRef _storeItem;
        private DoRarely _checkCompleteDoRarely = new DoRarely();

        public void Init(StoreItemRef storeItem) {
            _storeItem = storeItem;
            RefreshIcon();
        }

        /// <summary>
        /// Loads a fixed prefab instead of a store item. Clearing _storeItem and disabling the
        /// component stop any polling.
        /// </summary>
        public void Init(string path) {
            _storeItem = null;

            transform.DestroyChilds();

            var icon = Utils.LoadAndInstantiate(path);
            Utils.PlaceUnder(icon, this.transform);

            enabled = false;
        }

        private void RefreshIcon() {
            LoggerSingleton<AppLogger>.Info("Refreshing icon for {0}: {1}...", _storeItem.id, _storeItem.Get_icon_small_path());

            // Polling is off by default and is switched back on below only for the cases that need
            // a retry.
            enabled = false;
            transform.DestroyChilds();

            // While the UI is preloading, nothing is drawn and polling stays off, so the icon
            // stays empty until RefreshIcon runs again.
            if (ScreensManager.IsPreloadingUI)
                return;

            var iconOk = true;

            var packId = _storeItem.Get_icon_pack_id();

            if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId)) {
                var status = Env.dlc.dlc.GetPackStatus(packId);
                if (status != DLC.AssetBundlePack.Status.UpToDate) {
                    enabled = true;
                    // A load is started only when none is already in progress. The null callback
                    // means completion is picked up by polling in Update.
                    if (status != DLC.AssetBundlePack.Status.Loading)
                        Env.dlc.dlc.Load(packId, null, false, false);
                    iconOk = false;
                }
            }

            if (iconOk) {
                var iconAsset = Utils.LoadAndInstantiate(_storeItem.Get_icon_small_path());
                // A missing asset also turns polling on and falls through to the placeholder.
                if (iconAsset == null) {
                    iconOk = false;
                    enabled = true;
                } else {
                    Utils.PlaceUnderAndApplyLayer(iconAsset, this.transform);
                    AddCraftPuzzleIfNeeded();
                }
            }

            if (!iconOk) {
                var relatedWeapon = Env.play.GetRelatedWeapon(_storeItem);
                if (relatedWeapon != null) {
                    var iconPrefabPath = Env.play.GetWeaponTypeIconPath(relatedWeapon.type);
                    var icon = Utils.LoadAndInstantiate(iconPrefabPath);
                    Utils.PlaceUnderAndApplyLayer(icon, transform);
                    AddCraftPuzzleIfNeeded();
                } else {
                    Assertion.Fail("Unsupported item type for icons in bundle");
                }

                // The indicator marks the placeholder as temporary. DestroyChilds removes it on
                // the next refresh.
                var indicatorAsset = Utils.LoadAndInstantiate("GUI/Common/Prefabs/LoadingIndicator");
                Utils.PlaceUnderAndApplyLayer(indicatorAsset, transform);
                indicatorAsset.transform.SetLocalScale(0.4f);
            }
        }

        private void Update() {
            if (_checkCompleteDoRarely.DoEvery(0.5f) && _storeItem != null) {
                var packId = _storeItem.Get_icon_pack_id();
                // Unknown status also triggers a refresh, and RefreshIcon treats it as not ready:
                // it turns polling back on and calls Load. Without asset bundles or a pack id,
                // polling never re-runs RefreshIcon.
                if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(packId) &&
                    (Env.dlc.dlc.GetPackStatus(packId) == DLC.AssetBundlePack.Status.UpToDate ||
                    Env.dlc.dlc.GetPackStatus(packId) == DLC.AssetBundlePack.Status.Unknown)) {
                    RefreshIcon();
                }
            }
        }

        private void AddCraftPuzzleIfNeeded() {
            var isPart = _storeItem.item is CraftPartRef && (_storeItem.item as CraftPartRef).IsWeaponPart();
            if (isPart) {
                // Puzzle widgets go one depth above the deepest widget already under the icon, so
                // the overlay draws on top.
                var maxDepth = transform.GetComponentsInChildren<UIWidget>().Select(w => w.depth).Max();

                var puzzle = Utils.LoadAndInstantiate("GUI/Common/Prefabs/CraftPuzzle");
                foreach (var widget in puzzle.GetComponentsInChildren<UIWidget>()) {
                    widget.depth = maxDepth + 1;
                }

                Utils.PlaceUnderAndApplyLayer(puzzle, transform);
                puzzle.transform.localPosition = CRAFT_PUZZLE_POS;
            }
        }
    }
}
