/*
 * Base class for dialog contents. It holds the link to its ModalDialog wrapper, registers and
 * removes that wrapper through Singleton.Instance, and plays the show animations.
 * ModalDialog.CreateFrom sets Parent, so Init, Show, Hide and IsVisible only work on contents
 * created that way.
 */
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public abstract class ModalDialogContent : MonoBehaviour {
        [HideInInspector]
        public ModalDialog Parent;
        public GameObject ScaleAnimationTarget;

        public bool IsVisible() {
            // Reflects the wrapper's own active flag, which ModalDialogsParent.Move switches off
            // while another dialog covers this one.
            return Parent.gameObject.activeSelf;
        }

        public virtual void Init() {
            Singleton.Instance.AddDialog(Parent);
        }

        public virtual void Show() {
            Assertion.Check(Parent != null);
            Parent.Show();
        }

        public virtual void Hide() {
            Assertion.Check(Parent != null);
            Parent.Hide();
        }

        public virtual bool IsScaleAnimationEnabled() {
            return true;
        }

        public virtual void PlayShowAnimations() {
            UIAnimationAlphaPanel alphaAnim =
                NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(gameObject).
                Setup(
                    0f, 
                    1f, 
                    0f, 
                    0.3f, 
                    EasingType.Linear
                );
            // The fade component is removed when it finishes. AddMissingComponent therefore adds a
            // fresh one on the next show.
            alphaAnim.destroyOnFinish = true;
            alphaAnim.SetSkipFrame(3);
            alphaAnim.lod = 1;
            alphaAnim.Play();

            // ScaleAnimationTarget lets a subclass scale only part of its layout; without one, the
            // scale animation runs on the content's own object.
            GameObject animTarget = ScaleAnimationTarget != null ? ScaleAnimationTarget : gameObject;
            if (animTarget != null && IsScaleAnimationEnabled ()) {
                UIAnimationScaleAbsolute scaleAnim =
                    NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(animTarget).
                        Setup(
                            0.01f,
                            1f,
                            0,
                            0.3f,
                            EasingType.CircularOut
                        );
                // Unlike the fade, the scale component stays on the target after finishing, so
                // AddMissingComponent reuses it on the next show.
                scaleAnim.destroyOnFinish = false;
                scaleAnim.SetSkipFrame(3);
                scaleAnim.lod = 1;
                // ShowScaleAnimationFinished is invoked only through this call, so contents that
                // disable the scale animation never get that hook.
                scaleAnim.Play(ShowScaleAnimationFinished);
            }
        }

        public virtual void ShowScaleAnimationFinished() {

        }

        public virtual void Destroy() {
            // With a wrapper, removal goes through Singleton.Instance. Without one, this content's
            // GameObject is destroyed after an error is logged.
            if (Parent != null) {
                Singleton.Instance.RemoveDialog(Parent);
            } else {
                LoggerSingleton<AppLogger>.Error("ModalDialogContant has null as Parent");
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
