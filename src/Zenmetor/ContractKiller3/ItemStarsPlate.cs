/*
 * Draws a star rating by stretching a star sprite to a fraction of its atlas width, with a back
 * row rounded up to whole stars. When the count exceeds MaxCountToShow, it switches to one star
 * plus a multiplier label.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ItemStarsPlate : MonoBehaviour {
        public UISprite Stars;
        public UISprite StarsBack;
        public LabelLocalization MultLabel;
        /// <summary>
        /// Puts the multiplier text after the number instead of before it.
        /// </summary>
        public bool IsMirrored;
        public int MaxCountToShow = 5;

        public void SetCount(StoreItemRef storeItem) {
            SetCount((EntityRef) Env.play.GetRelatedWeapon(storeItem));
        }

        public void SetCount(EntityRef entity) {
            // Null and entities without star data give 0, which hides the plate.
            SetCount(entity != null && entity is IStarsRef ? ((IStarsRef) entity).stars : 0f);
        }

        public void SetCount(float count) {
            gameObject.SetActive(count > 0);

            // With 2.5 stars, the fill is floor(2.5 × sprite width) and the back row covers 3
            // stars. With 7.5 and the default limit of 5, it shows one star and "x 7.5".
            var stars = count > MaxCountToShow ? 1 : count;
            MultLabel.nonLocalizedText = count > MaxCountToShow ? IsMirrored ? (count.ToString("#.0") + " x") : "x " + count.ToString("#.0") : string.Empty;

            Stars.width = Mathf.FloorToInt(stars * Stars.GetAtlasSprite().width);
            StarsBack.width = Mathf.FloorToInt(Mathf.Ceil(stars) * StarsBack.GetAtlasSprite().width);
        }
    }
}
