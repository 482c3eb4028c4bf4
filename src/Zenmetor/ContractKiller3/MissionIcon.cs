/*
 * Styles a mission icon: `SetUnavailable` recolours listed widgets, and `SetWeaponType` sets the
 * weapon label and sprite. An attached `UIAnimationAutoPlay` is replayed every `AnimationsDelay`
 * seconds, as timed by `DoRarely`.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MissionIcon : MonoBehaviour
    {
        /// <summary>
        /// Pairs a widget with the colour `SetUnavailable` gives it. Nothing here restores the
        /// previous colour.
        /// </summary>
        [Serializable]
        public class WidgetColor
        {
            public UIWidget Widget;
            public Color Color;
        }

        public Transform DistanceIconOffset;
        public Color DistanceIconBGColor;
        public Transform StackIconOffset;
        public LabelLocalization WeaponTypeLabel;
        public UISprite WeaponTypeIcon;
        public List<WidgetColor> WidgetColorsWhenUnavailable = new List<WidgetColor>();
        public float AnimationsDelay = 5.0f;

        private DoRarely _animationsDoRarely = new DoRarely();
        private UIAnimationAutoPlay _animations;

        public void SetUnavailable()
        {
            foreach (var cLock in WidgetColorsWhenUnavailable)
            {
                cLock.Widget.color = cLock.Color;
            }
        }

        public void SetWeaponType(WeaponType type)
        {
            // Every type other than `Energy` gets the heavy label. Each part is skipped when its
            // widget is unassigned.
            if (WeaponTypeLabel != null)
                WeaponTypeLabel.nonLocalizedText =  ((type == WeaponType.Energy) ? Strings.GetString("LID_ENERGY_ICON") : Strings.GetString("LID_HEAVY_ICON"));
            if (WeaponTypeIcon != null)
            {
                WeaponTypeIcon.spriteName = UIUtil.GetIconSpriteName(type);
                WeaponTypeIcon.ResizeToSpriteSize();
            }
        }

        void Awake()
        {
            _animations = GetComponent<UIAnimationAutoPlay>();
            _animationsDoRarely.Reset();
        }

        void Update()
        {
            // An icon without a `UIAnimationAutoPlay` never animates. Otherwise it plays whenever
            // `DoEvery` reports the delay has elapsed.
            if (_animations != null && _animationsDoRarely.DoEvery(AnimationsDelay))
                _animations.Play();
        }
    }
}
