/*
 * Keeps a stack of open modal dialogs, where only the last one is shown, plus a shared shadow
 * behind them. Add and Show push a dialog; Hide and Remove pop it. Pushing sends the previous top
 * back, or pulls the shadow forward for the first dialog, and popping reverses this. Move shifts a
 * GameObject by 100 depth units and activates it going forward or deactivates it going back. Every
 * push, and every pop that finds the dialog, sends MessageDialogsSetVisibility.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ModalDialogsParent : MonoBehaviour {
        public const int DIALOG_DEPTH_STEP = 50;

        public GameObject Shadow;

        private List<ModalDialog> _currentDialogs;

        public bool AreAny {
            get { return _currentDialogs != null && _currentDialogs.Count > 0; }
        }

        public ModalDialog Active {
            get {
                // Throws ArgumentOutOfRangeException on an empty stack; check AreAny first, as
                // Push and Pop do.
                return _currentDialogs[_currentDialogs.Count - 1];
            }
        }

        public void Add(ModalDialog dialog) {
            Utils.PlaceUnderAndApplyLayer(dialog.gameObject, transform);
            // New dialogs get a 50-unit shift; Show instead uses a 100-unit Move.
            Utils.Shift(dialog.gameObject, DIALOG_DEPTH_STEP);
            Push(dialog);
        }

        public void Show(ModalDialog dialog) {
            Move(dialog.gameObject, Direction.Forward);
            Push(dialog);
        }

        public void Hide(ModalDialog dialog) {
            Pop(dialog);
            Move(dialog.gameObject, Direction.Backwards);
        }

        public void Remove(ModalDialog dialog) {
            Pop(dialog);
            dialog.Destroy();
        }

        protected virtual void Awake() {
            _currentDialogs = new List<ModalDialog>();
            // Starts the shadow 50 units back; the first push adds 100 and the last pop takes 100
            // away.
            Utils.Shift(Shadow, -DIALOG_DEPTH_STEP);
            GameMessenger.Get<MessageDialogsSetVisibility>().Send ();
        }

        protected virtual void Push(ModalDialog dialog) {
            Assertion.Check(!_currentDialogs.Contains(dialog));

            // Example: with A open, pushing B moves A back 100 and deactivates it. Popping B then
            // moves A forward 100 and shows it again.
            if (AreAny) {
                Move(Active.gameObject, Direction.Backwards);
            } else {
                MoveBG(Direction.Forward);
            }

            dialog.PlayShowAnimations();
            _currentDialogs.Add(dialog);
            GameMessenger.Get<MessageDialogsSetVisibility>().Send ();
        }

        protected virtual void Pop(ModalDialog dialog) {
            if (_currentDialogs.Contains(dialog)) {
                bool active = (dialog == Active);
                _currentDialogs.Remove(dialog);
                // Only removing the top changes what is visible. The new top comes forward again,
                // or the shadow goes back when the stack is empty. Removing a covered dialog
                // leaves the others alone.
                if (active) {
                    if (AreAny) {
                        Move(Active.gameObject, Direction.Forward);
                    } else {
                        MoveBG(Direction.Backwards);
                    }
                }
                GameMessenger.Get<MessageDialogsSetVisibility>().Send ();
            }
        }

        protected virtual void MoveBG(Direction direction) {
            Move(Shadow, direction);
        }

        protected enum Direction {
            Backwards,
            Forward
        }

        protected void Move(GameObject go, Direction direction) {
            int offset = 100;
            if (direction == Direction.Backwards) {
                offset *= -1;
            }

            Utils.Shift(go, offset);
            go.SetActive(direction == Direction.Forward);
        }
    }
}
