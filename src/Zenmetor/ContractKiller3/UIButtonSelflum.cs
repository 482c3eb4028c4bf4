/*
 * Gives the target a press effect through its own UIAnimationShaderSelflum, added in Awake. Any
 * component of that type already on the target is remembered as a conflicting animation, which is
 * paused while the press animation plays and resumed otherwise. Press animates from 1.0 towards
 * multiplier and release animates back, over transition seconds with exponential-out easing.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class UIButtonSelflum : MonoBehaviour
    {
        public GameObject target;

        public float multiplier;
        public float transition;

        private UIAnimationShaderSelflum _animation;
        private UIAnimationShaderSelflum _conflictedAnimation;
     
        void OnPress(bool isPressed)
        {
            if (enabled && _animation != null)
            {
                // The first two arguments swap between press and release, so a press goes 1.0 to
                // multiplier and a release goes multiplier to 1.0.
                _animation.Setup(isPressed ? 1.0f : multiplier, isPressed ? multiplier : 1.0f, 0.0f, transition, Interpolators.EasingType.ExponentialOut);
                _animation.Play();

                // pause/resume the other selflum animation to get correct results
                if (_conflictedAnimation != null)
                {
                    if (_animation.isPlaying)
                    {
                        _conflictedAnimation.Pause();
                    }
                    else
                    {
                        _conflictedAnimation.Resume();
                    }
                }
            }
        }

        void Awake()
        {
            if (target != null)
            {
                // GetComponent runs before AddComponent, so it finds an existing animation rather
                // than the one added on the next line. Without a target both fields stay null and
                // presses do nothing.
                _conflictedAnimation = target.gameObject.GetComponent<UIAnimationShaderSelflum>();
                _animation = target.gameObject.AddComponent<UIAnimationShaderSelflum>();
                _animation.revertMaterialAtTheEnd = false;
            }
        }
    }
}
