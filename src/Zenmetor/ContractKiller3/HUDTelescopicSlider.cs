/*
 * Drives a curved zoom slider for a scope. Init stores the FOV and magnification ranges, finds the
 * camera's CameraZoomingFOVController, and scrolls the bar to its minimum. Until Init runs, Update
 * does nothing. After that, each frame places the slider on a circle of the given radius and turns
 * it toward the world origin. The bar's scroll position is converted to a 0-1 value. That value
 * drives the camera's minimum FOV and the magnification label, plus a click sound whenever the
 * displayed whole number changes.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class HUDTelescopicSlider : MonoBehaviour
    {
        #region Attributes
        #region PublicVariables

        public UIScrollView bar;
        public UILabel label;
        public LabelLocalization mulLabel;
        public UISprite sprite;
        public Transform centerObject;
        public float radius;
        
        #endregion

        #region PrivateVariables

        /// <summary>
        /// Last whole magnification shown; a change in this value triggers the slide sound.
        /// </summary>
        int _lastSoundSliderProgress;
        private float _minZoomFOV;
        private float _maxZoomFOV;
        private float _minZoomFOVMultiplier;
        private float _maxZoomFOVMultiplier;
        private bool _initialized;
        PlayerCameraController _cameraController;
        CameraZoomingFOVController _zoomingFOVController;

        #endregion
        #endregion

        #region Properties
        public float currentFOV { get; private set; }
        #endregion

        public void Init( float minZoomFOV, float maxZoomFOV, float minZoomFOVMultiplier, float maxZoomFOVMultiplier)
        {
            _initialized = true;
            _minZoomFOV = minZoomFOV;
            _maxZoomFOV = maxZoomFOV;
            _minZoomFOVMultiplier = minZoomFOVMultiplier;
            _maxZoomFOVMultiplier = maxZoomFOVMultiplier;
            currentFOV = _minZoomFOV;
            _cameraController = GameplayController.PlayerController.PlayerCameraController;
            _zoomingFOVController = _cameraController.GetComponentInChildren<CameraZoomingFOVController>();

            mulLabel.nonLocalizedText = @"x";

            ScrollToMin();
        }

        #region Methods
        #region UnityMethods

        void Update()
        {
            if (_initialized)
            {
                var clippedArea = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);
                // dy is the bar's vertical distance in unscaled units, and dx follows from radius²
                // = dx² + dy². For example, a radius of 100 and a dy of 60 give a dx of 80. The
                // side is taken from the sign of the clip region's x.
                float dy = Mathf.Abs(bar.transform.position.y) / bar.transform.lossyScale.y;
                float dx = Mathf.Sqrt(radius * radius - dy * dy);
                transform.localPosition = new Vector3(Mathf.Sign(clippedArea.x) * dx, bar.transform.localPosition.y, bar.transform.localPosition.z);

                transform.up = (Vector3.zero - transform.position).normalized;

                SetFOV();
            }
        }

        void SetFOV()
        {
            float val = GetScrollValue();
            currentFOV = Mathf.Lerp(_minZoomFOV, _maxZoomFOV, val);
            _zoomingFOVController.ChangeMinFov(currentFOV, true);
            // Shows the magnification rounded to a whole number. For example, a 2-10 range at a
            // value of 0.5 shows "6".
            label.text = string.Format("{0:0}", Mathf.Lerp(_minZoomFOVMultiplier, _maxZoomFOVMultiplier, val));

            if (int.Parse(label.text) != _lastSoundSliderProgress)
            {
                _lastSoundSliderProgress = int.Parse(label.text);
                PlaySound();
            }
        }
        
        public float GetScrollValue()
        {
            var clippedArea = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);

            var barCenterPosition = clippedArea.y + bar.panel.height / 2;

            var widgetCurrentCenterPosition = bar.panel.baseClipRegion.y - bar.panel.finalClipRegion.y;

            // Takes the widget's distance from the panel centre, minus half the content height,
            // and divides it by the free travel (panel height minus content height), clamped to
            // 0-1.
            return Mathf.Clamp01((Mathf.Abs(widgetCurrentCenterPosition - barCenterPosition) - bar.bounds.size.y/2) / (bar.panel.height - bar.bounds.size.y));
        }

       public void ScrollToMin()
        {
            Vector3 pos = Vector3.zero;

            var clippedArea = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);

            float middleOfTheBarPosition = clippedArea.y + bar.panel.height / 2;
            float widgetCurrentCenter = bar.panel.baseClipRegion.y - bar.panel.finalClipRegion.y;
            pos.y = (Mathf.Abs(widgetCurrentCenter - middleOfTheBarPosition) - bar.bounds.size.y/2) * bar.transform.lossyScale.y;
            bar.MoveAbsolute(pos);
            // Seeded with the minimum multiplier, truncated, as the starting value that SetFOV
            // compares against.
            _lastSoundSliderProgress = (int)_minZoomFOVMultiplier;
        }

       private void PlaySound()
       {
           GameplayController.PlayerController.PlaySound(PlayerSounds.Sound.ZoomSlide);
       }

       #endregion
        #endregion
    }
}
