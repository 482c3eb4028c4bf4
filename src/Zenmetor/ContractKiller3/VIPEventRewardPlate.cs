/*
 * Base VIP reward row: shows a hard-currency amount, fades to half alpha once obtained, and can
 * show a badge.
 */
using Zenmetor.Localization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public abstract class VIPEventRewardPlate : MonoBehaviour
    {
        public UIWidget Plate;
        public GameObject Obtained;
        public GameObject Regular;
        public GameObject Grand;
        public LabelLocalization BadgeText;
        public LabelLocalization Hc;

        public void Init(bool obtained, string badgeLid, int hc, UIScrollView scrollView)
        {
            Obtained.SetActive(obtained);
            if(obtained)
            {
                Plate.alpha = 0.5f;
            }

            bool hasBadge = !string.IsNullOrEmpty(badgeLid);

            // The grand style needs a badge id and a reward not yet obtained. For example, a
            // badged reward that is already obtained shows the regular style with no badge text.
            bool isGrand = hasBadge && !obtained;

            Regular.SetActive(!isGrand);
            Grand.SetActive(isGrand);

            if(isGrand)
            {
                BadgeText.nonLocalizedText = Strings.GetString(badgeLid);
            }

            Hc.nonLocalizedText = hc.ToString("n0");
            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
        }
    }
}
