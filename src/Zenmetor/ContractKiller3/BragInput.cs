/*
 * Wraps a text field for a player's brag message. SetupBragInput either turns the field on,
 * restores its saved value and prepares a send action, or hides the field and drops the action.
 * Submit runs the prepared action. That action mails the text only when the field and the game
 * state's brag data are both non-empty, then saves the value. Typed characters are upper-cased and
 * limited to printable ASCII, with quotes and backslashes excluded.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BragInput : MonoBehaviour
    {
        public UIInput Input;
        public GameObject BragEnterMessageLabel;

        private System.Action _bragCmd;
        public bool WasSelected { get; private set; }

        public bool IsEnabled
        {
            get { return Input.gameObject.activeSelf; }
        }

        public void SetupBragInput(bool bragEnabled)
        {            
            if (bragEnabled)
            {
                Input.keyboardType = UIInput.KeyboardType.ASCIICapable;
                Input.onValidate = InputValidation;
                Input.gameObject.SetActive(true);

                Input.LoadValue();

                // The hint label shows only while the restored value is empty.
                BragEnterMessageLabel.SetActive(string.IsNullOrEmpty(Input.value));
                _bragCmd = () =>
                {
                    if (!string.IsNullOrEmpty(Input.value) && !Env.play.rules.gameState.BragData.IsEmpty())
                    {
                        Env.play.SendDefenseBragMail(Input.value);
                        Input.SaveValue();
                    }
                };
            }
            else
            {
                Input.gameObject.SetActive(false);
                _bragCmd = null;
            }
        }
        
        public void Submit()
        {
            _bragCmd.InvokeEvent();
        }

        char InputValidation(string text, int pos, char ch)
        {
            // Upper-casing happens before the checks, so 'a' becomes 'A'. Space through tilde
            // passes, and any other character returns '\0' so it is dropped.
            ch = char.ToUpper(ch);
            if (ch == '\'' || ch == '"' || ch == '\\')
            {
                return '\0';
            }
            else
            {
                return ((' ' <= ch && ch <= '~') ? ch : '\0');
            }
        }

        public void OnBragInputSelect()
        {
            BragEnterMessageLabel.SetActive(false);
            WasSelected = true;

            // When the field is empty on selection, a localized default text is filled in.
            if (string.IsNullOrEmpty(Input.value))
            {
                Input.value = Zenmetor.Localization.Strings.GetString("LID_NOTHING");
            }
        }

    }
}
