/*
 * Fills a PVP event rules prefab with live values and fits it into the dialog's scroll view. Init
 * maps each league to the score of the reward that grants it, for the player's current event
 * bracket. It then refreshes every label, including inactive ones, and substitutes placeholders
 * through SetStringFormatForLabel. Last, it marks the panel's widgets static, refreshes the panel
 * and resets the scroll position.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRulesDialogContent : MonoBehaviour
    {
        public void Init(string eventId, UIScrollView scrollView)
        {
            transform.parent = scrollView.transform;

            var leagueRewards = new Dictionary<PVPEventLeagueRef, long>();
            var currentBracketId = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId;
            var rewardsRefs = Env.play.rules.GetRewardsForEvent(eventId, currentBracketId);
            foreach (var rewardsRef in rewardsRefs)
            {
                // Rewards with a score of zero or less, or with no store items, add nothing to the
                // league map.
                if (rewardsRef.score <= 0 || rewardsRef.store_item_ids == null || rewardsRef.store_item_ids.Count <= 0)
                    continue;

                foreach (var storeItemId in rewardsRef.store_item_ids)
                {
                    var storeItemRef = Env.play.reference.Find<StoreItemRef>(storeItemId);
                    if (storeItemRef != null && storeItemRef.item is PVPEventLeagueRef)
                    {
                        // If several rewards grant the same league, the last one processed sets
                        // its score.
                        leagueRewards[storeItemRef.item as PVPEventLeagueRef] = rewardsRef.score;
                    }
                }
            }

            // Passing true includes labels on inactive children, so hidden sections get filled in
            // too.
            var laberls = GetComponentsInChildren<LabelLocalization>(true);
            foreach (LabelLocalization label in laberls)
            {
                label.fontProvider = ScreensManager.Instance.FontProvider;
                // The label text is refreshed for the current locale before substitution, because
                // SetStringFormatForLabel starts from currentText.
                label.HandleLocaleChanged(string.Empty);
                SetStringFormatForLabel(label, leagueRewards);
            }

            // The widgets are marked static, then the panel is refreshed and the scroll position
            // reset.
            scrollView.panel.widgetsAreStatic = true;
            scrollView.panel.Refresh();
            scrollView.ResetPosition();
        }

        private void SetStringFormatForLabel(LabelLocalization label, Dictionary<PVPEventLeagueRef, long> leagueRewards)
        {
            string newText = label.currentText;
            // "{0}" is replaced first with the reference value for the maximum number of players
            // in an event bracket.
            newText = newText.Replace("{0}", Env.play.reference.GetString("max_players_in_pvp_event_bracket"));

            var leagues = Env.play.reference.GetAll<PVPEventLeagueRef>();
            for (int i = 0; i < leagues.Count; i++)
            {
                var score = string.Empty;
                if (leagueRewards != null && leagueRewards.ContainsKey(leagues[i]))
                    score = leagueRewards[leagues[i]].ToString();

                // Each league's placeholder is its priority in braces. For example, a league with
                // priority 2 mapped to 500 turns "{2}" into "500". A league with no mapped reward
                // gets an empty string.
                newText = newText.Replace("{" + leagues[i].priority + "}", score);
            }

            label.nonLocalizedText = newText;
        }
    }
}
