/*
 * One prize tile shown among a mystery box's contents. Init picks the label text by item kind: a
 * weapon part with a known weapon shows the weapon name and a parts-count line, while anything
 * else shows its own formatted name with the amount. The star rating follows the related weapon,
 * power is shown only for a whole weapon, and a badge appears when the item has badge text. Widget
 * and Label are exposed for outside layout and styling. While rotation is marked active, each
 * re-enable plays a click sound.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MysteryBoxContentItemPlate : UIElement {
        public StoreItemIcon Icon;
        public LabelLocalization NameLabel;
        public LabelLocalization NameLabel2;
        public GameObject PowerGroup;
        public LabelLocalization PowerLabel;
        public ItemStarsPlate StarsPlate;
        public LabelLocalization BadgeLabel;

        private bool _autoRotation;

        public static MysteryBoxContentItemPlate Create() {
            return UIElement.Create<MysteryBoxContentItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxContentItemPlate");
        }

        public StoreItemRef Item { get; private set; }
        public UIWidget Widget { get; private set; }
        public UILabel Label { get; private set; }

        public void Init(StoreItemRef storeItem, bool desired) {
            Item = storeItem;
            Icon.Init(storeItem);

            var isPart = storeItem.item is CraftPartRef;
            var playerWeaponRef = Env.play.GetRelatedWeapon(storeItem);
            if (isPart && playerWeaponRef != null) {
                NameLabel.nonLocalizedText = Strings.GetString(playerWeaponRef.lid);
                // "n0" formats the amount with group separators and no decimals, so 1500 becomes
                // "1,500" in an English culture.
                NameLabel2.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
            } else {
                NameLabel.nonLocalizedText = Strings.GetStringFormat(storeItem.Get_lid(), storeItem.Get_amount().ToString("n0"));
                NameLabel2.nonLocalizedText = string.Empty;
            }

            // A null weapon gives zero stars, which hides the star plate.
            StarsPlate.SetCount((EntityRef) playerWeaponRef);

            // Parts show no power, even when their weapon is known.
            if (playerWeaponRef != null && !isPart) {
                PowerGroup.SetActive(true);
                PowerLabel.nonLocalizedText = playerWeaponRef.power.ToString();
            } else {
                PowerGroup.SetActive(false);
            }

            var feature = storeItem.Get_lid_box_badge_text();
            if (!string.IsNullOrEmpty(feature)) {
                BadgeLabel.gameObject.SetActive(true);
                BadgeLabel.nonLocalizedText = Strings.GetString(feature);
            } else {
                BadgeLabel.gameObject.SetActive(false);
            }

            // Each Init clears the rotation flag, so a reused plate stays silent until
            // SetRotationState(true) is called again.
            _autoRotation = false;
        }

        public void SetRotationState(bool autoRotation) {
            _autoRotation = autoRotation;
        }

        private void Awake() {
            // Adds a UIWidget when the prefab has none, so Widget is set after Awake.
            Widget = NGUITools.AddMissingComponent<UIWidget>(gameObject);
            Label = NameLabel.gameObject.GetComponent<UILabel>();
        }

        /// <summary>
        /// The sound plays on each enable while rotation is on. The using block disposes the effect
        /// handle right after Play.
        /// </summary>
        private void OnEnable() {
            if (_autoRotation)
            {
                using (ISoundEffect sfx = SoundManager.SoundManager.Instance.GetEffect("mystery_box_click"))
                {
                    sfx.Play();
                }   
            }
        }
    }
}
