/*
 * Drives a map marker that fades in and out through an alpha panel animation. Its label shows five
 * random numbers in a coordinate-like format, replaced at a jittered interval.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class MapPointer : MonoBehaviourExt
    {
        public LabelLocalization InfoLabel;
        public UIAnimationAlphaPanel AppearAnimation;
        public float LabelUpdatePeriod = 1.0f;
        public float LabelUpdatePeriodVariance = 0.1f;

        private float _time;
        private bool _active = true;

        void Awake()
        {
            Assertion.Check(InfoLabel != null);
            Assertion.Check(AppearAnimation != null);
        }

        void Update()
        {
            _time -= Time.deltaTime;
            if (_time < 0)
            {
                // With the defaults 1.0 and 0.1, the next refresh comes 0.9 to 1.1 seconds later.
                _time = UnityEngine.Random.Range(LabelUpdatePeriod - LabelUpdatePeriodVariance, LabelUpdatePeriod + LabelUpdatePeriodVariance);
                // Integer `Random.Range` excludes its maximum, so each number is 0 to 89.
                InfoLabel.nonLocalizedText = string.Format("{0}'{1}'{2}\"\n{3}'{4}'", UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90), UnityEngine.Random.Range(0, 90));
            }
        }

        public void Toggle(bool toggle, Vector3 localPos)
        {
            // A repeated state is ignored, so the position only changes when switching on.
            if (_active != toggle)
            {
                _active = toggle;
                AppearAnimation.from = toggle ? 0 : 1;
                AppearAnimation.to = toggle ? 1 : 0;
                AppearAnimation.duration = toggle ? 0.15f : 0.3f;
                AppearAnimation.ForcePlay();
                if (toggle)
                {
                    gameObject.SetActive(true);
                    AppearAnimation.onFinish = null;
                }
                else
                {
                    // Deactivation waits for the fade-out. Switching on clears this callback, so
                    // an interrupted fade-out will not hide the marker later.
                    AppearAnimation.onFinish = () =>
                    {
                        gameObject.SetActive(false);
                    };
                }
                if (_active) { transform.localPosition = localPos; }
            }
        }
    }
}
