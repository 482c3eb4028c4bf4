/*
 * Reward row for a PVP score threshold. It shows the points needed, the reward items, whether they
 * are already obtained and whether this is the grand reward. Obtained rows are faded to half
 * alpha, and the points text depends on the event type. OnRulesButtonTap opens the rules dialog
 * for the event type that Init stored.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof (UIWidget))]
    [RequireComponent(typeof (UIDragScrollView))]
    public class PVPEventScoreRewardsPlate : MonoBehaviour
    {
        public UIWidget Plate;
        public GameObject Obtained;
        public GameObject Regular;
        public GameObject Grand;
        public LabelLocalization Ap; 
        public EventRewards Rewards;
        public GameObject PlatePrefab;
        public GameObject RulesButton;
        private PVPEventRef.EventType _eventType;

        public void Init(IList<string> itemIds, bool obtained, bool grand, long ap,
                         UIScrollView scrollView, PVPEventRef.EventType evtType)
        {
            Obtained.SetActive(obtained);
            if(obtained)
            {
                Plate.alpha = 0.5f;
            }

            Regular.SetActive(!grand);
            Grand.SetActive(grand);
            this._eventType = evtType;
            // Points use group separators, so 12500 prints as 12,500 in an English culture. Any
            // other event type leaves the label unchanged.
            switch (evtType)
            {
                case PVPEventRef.EventType.PVPEvent:
                    Ap.nonLocalizedText = Strings.GetStringFormat("LID_AP_DIGIT", ap.ToString("n0"));
                    break;
                case PVPEventRef.EventType.PVPBracketEvent:
                    Ap.nonLocalizedText = Strings.GetStringFormat("LID_BRACKETPOINTS_DIGIT", ap.ToString("n0"));
                    break;
            }

            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
            Rewards.Init(itemIds, grand, PlatePrefab);

            bool isRulesButtonVisible = false;
            // The rules button needs exactly one item id that resolves to a store item whose item
            // is a PVPEventLeagueRef. A null list, an empty list or several ids keep it hidden.
            if (itemIds != null && itemIds.Count == 1)
            {
                StoreItemRef storeItem = Env.play.reference.Find<StoreItemRef>(itemIds[0]);
                if (storeItem != null)
                {
                    isRulesButtonVisible = storeItem.item is PVPEventLeagueRef;
                }
            }

            if (RulesButton != null)
            {
                RulesButton.SetActive(isRulesButtonVisible);
            }
        }

        public void OnRulesButtonTap()
        {
            // Opens no dialog when there is no current event of the stored type.
            PVPEventRef currentEventRef = Env.leaderboards.GetCurrentEventRef(_eventType);
            if (currentEventRef != null)
            {
                PVPEventRulesDialog.Create(currentEventRef);
            }
        }
    }
}
