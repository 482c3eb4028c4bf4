/*
 * Loading screen with an optional progress bar, per-payload indicators and a hint label, updated
 * by progress messages through OnProgress. The bar maps step plus step progress onto seven steps
 * and never moves backwards; an indicator shows only when its data type equals the payload's exact
 * runtime type.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SimpleLoadingScreen : LoadingScreen
    {
        private const int LOADING_STEPS_COUNT = 7;

        public LabelLocalization Hint;
        public LoadingProgressIndicator[] LoadingIndicators;
        public UISlider ProgressBar;

        private float _progress;

        protected override void Start()
        {
            base.Start();
            HideProgress();
        }

        public override void OnLoadComplete(Action onScreenSkipped)
        {
            onScreenSkipped.Invoke();
        }

        public override void OnNewLoadingHint(LoadingHintRef loadingHint)
        {
            if (Hint != null)
            {
                Hint.nonLocalizedText = Strings.GetString(loadingHint.lid_hint);
            }
        }

        protected override void OnProgress(ProgressData data)
        {
            UpdateProgress(data);
        }

        private void HideProgress()
        {
            if (ProgressBar != null)
            {
                ProgressBar.value = 0.0f;
            }

            foreach (var indicator in LoadingIndicators)
            {
                indicator.SetVisible(false);
            }
        }

        private void UpdateProgress(ProgressData data)
        {
            if (ProgressBar != null)
            {
                // Step 3 at 0.5 gives 3.5 / 7 = 0.5; step 7 at 0 gives 1.
                float progress = ((float)data.Step + data.StepProgress) / LOADING_STEPS_COUNT;
                // Keeping the maximum stops an earlier or out-of-order message from pulling the
                // bar back.
                _progress = Mathf.Max(_progress, progress);
                ProgressBar.value = _progress;
            }

            foreach (var indicator in LoadingIndicators)
            {
                // Exact type match: a ProgressData_Pack payload hides an indicator whose DataType
                // is ProgressData.
                if (indicator.DataType == data.GetType())
                {
                    indicator.SetVisible(true);
                    indicator.SetProgress(data);
                }
                else
                {
                    indicator.SetVisible(false);
                }
            }
        }
    }
}
