/*
 * Base row for a PVP place-range reward. Init labels a single place or a from-to span, connects
 * the drag component to the given scroll view and renames the object.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class PVPEventPlaceRewardPlate : MonoBehaviour
    {
        public LabelLocalization Places;

        public void Init(long placeFrom, long placeTo, UIScrollView scrollView)
        {
            if(placeFrom == placeTo)
            {
                Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGIT", placeFrom);
            }
            else
            {
                {
                    Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGITS", placeFrom, placeTo);
                }
              
            }

            GetComponent<UIDragScrollView>().scrollView = scrollView;
            name = "PVPEventPlaceRewardPlate";
        }
    }
}
