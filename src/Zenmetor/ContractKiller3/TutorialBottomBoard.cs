/*
 * Lets tutorial code find bottom-bar buttons by enum and make them blink. Each Button maps to a
 * scene object name that is looked up with GameObject.Find on every call. Find returns null for a
 * missing or inactive object, and the GetComponent call after it then throws.
 */
using System.Collections.Generic;

using Zenmetor.UIAnimation;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class TutorialBottomBoard
    {
        public enum Button
        {
            Home,
            Store,
            Base,
            Social,
            PVP,
            Campaign,
            Fight
        }

        /// <summary>
        /// The names must match the scene objects exactly; a Button with no entry here would throw
        /// KeyNotFoundException.
        /// </summary>
        static private Dictionary<Button, string> ButtonObjectNames = new Dictionary<Button, string>()
            {
                { Button.Home, "0. ButtonHome" },
                { Button.Store, "1. ButtonStore" },
                { Button.Base, "3. ButtonBaseManagment" },
                { Button.Social, "4. ButtonSocial" },
                { Button.PVP, "5. ButtonPVP" },
                { Button.Campaign, "7. ButtonCampaign" },
                { Button.Fight, "ButtonFight" }
            };

        static public UIWidget GetButtonWidget(Button button)
        {
            return GetButtonObject(button).GetComponent<UIWidget>();
        }

        static public void SetButtonFocus(Button button, bool focus)
        {
            UIWidget buttonWidget = GetButtonObject(button).GetComponent<UIWidget>();
            if (focus)
            {
                UIAnimationPresets.StartTutorialBlinking(buttonWidget);
                // Focusing also enables the button's collider so it can be tapped; unfocusing
                // stops blinking but leaves the collider as it is.
                buttonWidget.collider.enabled = true;
            }
            else
            {
                UIAnimationPresets.StopTutorialBlinking(buttonWidget);
            }
        }

        static private GameObject GetButtonObject(Button button)
        {
            return GameObject.Find(ButtonObjectNames[button]);
        }
    }
}
