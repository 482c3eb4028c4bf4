/*
 * Marks a HUD object as a tutorial element of one ItemType and lets the tutorial show, hide, lock
 * or unlock it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    using HUD;

    public class TutorialElement : MonoBehaviour
    {
        public TutorialElements.ItemType ItemType;
        public UISprite Sprite;
        public UISprite SpriteRect;

        bool _locked;
        bool _visible = true;

        public bool Visible { get { return _visible; } }
        public bool Locked { get { return _locked; } }

        /// <summary>
        /// Uses the assigned Sprite, else the first UISprite found under this object.
        /// </summary>
        public UISprite GetSprite()
        {
            return Sprite != null ? Sprite : GetComponentInChildren<UISprite>();
        }

        public UISprite GetSpriteRect()
        {
            return SpriteRect != null ? SpriteRect : GetSprite();
        }

        public void SetVisible(bool visible)
        {
            // A WeaponSwitchButtonVisibility that reports hidden overrides a request to show.
            var switchButtonVisibility = gameObject.GetComponent<WeaponSwitchButtonVisibility>();

            if (switchButtonVisibility != null && !switchButtonVisibility.Visible) {
                visible = false;
            }

            _visible = visible;

            // Visibility goes through HUDElementVisibility when present; otherwise the whole
            // GameObject is toggled.
            var visibility = GetComponent<HUDElementVisibility>();

            if (visibility != null) {
                visibility.SetVisibility(visible);
            } else {
                gameObject.SetActive(visible);
            }
        }

        public void SetLocked(bool locked)
        {
            _locked = locked;

            // Inactive children are included, so colliders on hidden parts are locked too.
            foreach (var c in GetComponentsInChildren<Collider>(true)) {
                c.enabled = !locked;
            }
        }
    }
}
