/*
 * Adds blur control on top of the dialog stack. After every push or pop it shows the shadow only
 * while a dialog is open, and sends a blur toggle message chosen from the top dialog's background
 * type.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ModalDialogsParentWithBlur : ModalDialogsParent {
        public ModalDialog.BackgroundType DefaultBG;

        protected override void Push(ModalDialog dialog) {
            // UpdateBG runs after the base call so it reads the updated stack.
            base.Push(dialog);
            UpdateBG();
        }

        protected override void Pop(ModalDialog dialog) {
            base.Pop(dialog);
            UpdateBG();
        }

        private void UpdateBG() {
            bool useBlur = (DefaultBG == ModalDialog.BackgroundType.Blur);
            bool active = false;

            // Blur stays off while post effects are disabled or no dialog is open. Otherwise
            // Default follows DefaultBG, Shadow never blurs and Blur always does.
            if (AreAny && (Env.qualitySettings.Quality.currentQuality.postFX != PostFX.Disabled)) {
                switch (Active.BGType) {
                    case ModalDialog.BackgroundType.Default:
                        active = useBlur;
                        break;
                    case ModalDialog.BackgroundType.Shadow:
                        break;
                    case ModalDialog.BackgroundType.Blur:
                        active = true;
                        break;
                }
            }

            Shadow.SetActive(AreAny);
            GameMessenger.Get<MessageToggleBlur>().Send(active ? 2 : 0);
        }
    }
}
