/*
 * Keeps a HUD counter of destroyed objects, or of their price, against the objective total. Once
 * gameplay has loaded, it takes the current objective. Any objective that is not an
 * ObjectiveDestroyObject deactivates the counter. After that, Update polls the objective each
 * frame and rebuilds the localized text only when the integer value changes.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(UILabel))]
    public class HUDObjectsToDestroyCounter : MonoBehaviour, GameplayLoadedMessage.ISubscriber
    {
        LabelLocalization _label;
        bool _priceText;

        ObjectiveDestroyObject _objective;
        /// <summary>
        /// -1 differs from any non-negative count or price, so the first poll always writes the
        /// label.
        /// </summary>
        int _cachedValue = -1;
        string _totalString = string.Empty;

        #region MonoBehaviour methods
        void Awake()
        {
            _label = GetComponent<LabelLocalization>();
            GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        void Update()
        {
            UpdateValue();
        }
        #endregion

        #region Interface GameplayLoadedMessage.ISubscriber

        public void OnGameplayLoaded()
        {
            _objective = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
            if (_objective == null)
            {
                gameObject.SetActive(false);
                return;
            }

            _priceText = _objective.NeedCalculatePrice;

            _totalString = _objective.ObjectsTotalCount.ToString("n0");
            UpdateValue();

            // Adds the text just built to the cacher, so its glyphs are included in font caching.
            GetComponent<LabelTextCacher>().AdditionalCacheText += _label.nonLocalizedText;
        }

        #endregion

        void UpdateValue()
        {
            if (_objective == null)
                return;

            // The price is truncated to an int, so changes in its fractional part do not refresh
            // the label.
            int curVal = _priceText ? (int)_objective.ObjectsDestroyedPrice : _objective.ObjectsDestroyed;

            if (_cachedValue != curVal)
                SetLabelValues(curVal);
        }

        void SetLabelValues(int current)
        {
            _cachedValue = current;

            string format = _priceText ? "LID_OBJECTS_DESTROYED_PRICE" : "LID_OBJECTS_DESTROYED_COUNT";

            _label.nonLocalizedText = Strings.GetStringFormat(format, current.ToString("n0"), _totalString);
        }
    }
}
