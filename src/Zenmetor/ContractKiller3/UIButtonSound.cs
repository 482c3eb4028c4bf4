/*
 * Plays a named sound effect when a button is pressed (not on release). Each ButtonSound value
 * maps to a sound parameter name in a static table. PlaySound is public and static, so other code
 * can play the same sounds without a button.
 */
using Zenmetor.SoundManager;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class UIButtonSound : UnityEngine.MonoBehaviour
    {
        public enum ButtonSound
        {
            Default,
            Buy,
            Ok,
            BottomCategory,
            Back,
            Upgrade,
            Claim,
            Store
        }

        public ButtonSound type;

        /// <summary>
        /// All eight enum values have an entry. A new enum value needs a matching entry, otherwise
        /// the dictionary lookup in PlaySound throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<ButtonSound, string> SoundParamNames = new Dictionary<ButtonSound, string>()
        {
            { ButtonSound.Default, "button_default_sound" },
            { ButtonSound.Buy, "button_buy" },
            { ButtonSound.Ok, "button_ok" },
            { ButtonSound.BottomCategory, "button_bottom_bar" },
            { ButtonSound.Back, "button_back" },
            { ButtonSound.Upgrade, "button_upgrade" },
            { ButtonSound.Claim, "mystery_box_acclaim" },
            { ButtonSound.Store, "button_store" },
        };

        void OnPress(bool isPressed)
        {
            if (enabled && isPressed)
            {
                PlaySound(type);
            }
        }

        public static void PlaySound(ButtonSound sound)
        {
            var param = SoundParamNames[sound];
            SoundManager.SoundManager.Instance.GetEffect(param).Play();
        }
    }
}
