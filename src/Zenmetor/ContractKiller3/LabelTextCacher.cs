/*
 * Supplies the characters a label may need for font caching: the additional text set in the
 * inspector or from code, the ten digits when DefaultCacheType is Numbers, and the fixed
 * characters ")_-A". HUDController.CacheFontData reads it for labels whose localization key is
 * missing or empty.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UILabel))]
    public class LabelTextCacher : MonoBehaviour
    {
        static string NUMBERS = "0123456789";

        public enum CacheType
        {
            Numbers,
            None
        }

        public CacheType DefaultCacheType;

        [SerializeField]
        string _additionalText = string.Empty;

        public string AdditionalCacheText
        {
            get
            {
                return _additionalText;
            }
            set
            {       
                _additionalText = value;
            }
        }

        public string GetCache()
        {
            var numbers = DefaultCacheType == CacheType.Numbers ? NUMBERS : string.Empty;
            return AdditionalCacheText + numbers + ")_-A";
        }
    }
}
