/*
 * Shows or hides a badge with a text and optional back and text colors. Awake records the colors
 * set in the editor, and a later Refresh restores them whenever a color string is null or empty. A
 * null or empty text hides the whole object instead of showing an empty badge.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BadgeVisual : MonoBehaviour
    {
        public UIWidget Back;
        public LabelLocalization Label;

        protected UILabel _label;
        private Color _defaultBackColor;
        private Color _defaultTextColor;

        public void Refresh(string text)
        {
            Refresh(text, null, null);
        }

        public virtual void Refresh(string text, string backColor, string textColor)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Back.color = string.IsNullOrEmpty(backColor) ? _defaultBackColor : NGUIText.ParseColor(backColor);
                _label.color = string.IsNullOrEmpty(textColor) ? _defaultTextColor : NGUIText.ParseColor(textColor);
                Label.nonLocalizedText = text;
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Must run before any Refresh, because _label and both default colors are only assigned
        /// here.
        /// </summary>
        protected virtual void Awake()
        {
            _defaultBackColor = Back.color;
            _label = Label.gameObject.GetComponent<UILabel>();
            _defaultTextColor = _label.color;
        }
    }
}
