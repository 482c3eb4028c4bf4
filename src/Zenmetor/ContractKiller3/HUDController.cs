/*
 * Manages the HUD root. It activates the optional TutorialHUD on Start and deactivates it on
 * destroy, and warms up the dynamic font when a level loads. CacheFontData collects, per font
 * size, the text each label under this object may show. It then asks the font to rasterize those
 * characters, so the glyphs exist before the labels first draw them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class HUDController : MonoBehaviour, 
        LevelLoadedMessage.ISubscriber
    {
        #region IImplementation

        public void OnLevelLoaded()
        {
            CacheFontData();
        }

        #endregion

        #region PublicVariables

        public TutorialHUD TutorialHUD;  

        #endregion

        void Start()
        {
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);

            if (TutorialHUD != null) TutorialHUD.Activate();
        }

        void OnDestroy()
        {
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);

            if (TutorialHUD != null) TutorialHUD.Deactivate();
        }

        public void CacheFontData()
        {
            var fontSizes = new Dictionary<int, string>();

            // Passing true includes inactive labels, so hidden HUD parts are cached too.
            var labels = gameObject.GetComponentsInChildren<UILabel>(true).ToList();
            foreach(var label in labels)
            {
                if (!fontSizes.ContainsKey(label.fontSize))
                    fontSizes[label.fontSize] = string.Empty;

                var localization = label.gameObject.GetComponent<LabelLocalization>();
                var cacher = label.gameObject.GetComponent<LabelTextCacher>();

                // A localization key takes precedence; the cacher is used only for labels without
                // one.
                if (localization != null && !string.IsNullOrEmpty(localization.localizedText))
                {
                    fontSizes[label.fontSize] += Strings.GetString(localization.localizedText) ;
                }
                else if (cacher != null)
                {
                    fontSizes[label.fontSize] +=  cacher.GetCache();
                }
            }

            fontSizes.Keys.ToList().ForEach(val => {
                // Example: two size-24 labels giving "AB" and "BC" produce "ABBC", which is
                // requested once as "ABC" at size 24.
                NGUIText.dynamicFont.RequestCharactersInTexture(new string( fontSizes[val].ToArray().Distinct().ToArray()), val);
            });

            var result = string.Empty;

            fontSizes.Keys.ToList().ForEach(val => result += val + " used in = " + new string( fontSizes[val].ToArray().Distinct().ToArray()) + "  \n");

            Debug.Log(result);

        }
    }
}
