/*
 * Runs the mystery box spin as a coroutine. It queues the reward actions and accelerates the item
 * strip to top speed. It then spins until the player stops it after a minimum time, or until a
 * countdown runs out. Next it slows down and focuses on the first reward. Finally it shows that
 * reward, waits for a claim, grants the rewards and reinitializes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Action = System.Action;

namespace Zenmetor.ContractKiller3 {
    public partial class StoreScreenContentMysteryBox {
        private IEnumerator SpinCoroutine(List<KeyValuePair<string, Action>> rewardsAndActions) {
            // Rewards are given on claim, or on deactivation if the screen is left before
            rewardsAndActions.ForEach(r => _pendingGiveRewardActions.Add(r.Value));
            _stopped = false;
            _claimed = false;
            ToggleDragEnabled(false);
            ToggleLabelsVisible(false);
            ToggleOnlyCenteredItemVIsible(true);
            ToggleStopButton(true);

            // Accelerate to max speed
            float speed = 0f;
            while (speed < MAX_SPEED) {
                // Speed grows by ACCELERATION per second and is clamped to MAX_SPEED, so the loop
                // ends exactly at that speed.
                speed = Mathf.Min(MAX_SPEED, speed + ACCELERATION * Time.deltaTime);
                ScrollView.MoveRelative(new Vector3(Time.deltaTime * speed, 0f, 0f));
                yield return null;
            }

            // Spin until stopped by the player or by the countdown
            float spinTime = 0f;
            // A stop press takes effect only after DELAY_AFTER_MAX_SPEED seconds of spinning, and
            // AUTO_STOP_COUNTDOWN ends the spin in any case; if the countdown is the shorter of
            // the two, a stop press changes nothing.
            while ((!_stopped || spinTime < DELAY_AFTER_MAX_SPEED) && spinTime < AUTO_STOP_COUNTDOWN) {
                spinTime += Time.deltaTime;
                ScrollView.MoveRelative(new Vector3(Time.deltaTime * speed, 0f, 0f));
                yield return null;
            }
            ToggleStopButton(false);

            // Slow down and stop on the first reward
            while (speed > MAX_SPEED_AFTER_STOP) {
                // If speed is already at or below MAX_SPEED_AFTER_STOP, the loop is skipped and
                // speed keeps its value.
                speed = Mathf.Max(MAX_SPEED_AFTER_STOP, speed - DEACCELERATION * Time.deltaTime);
                ScrollView.MoveRelative(new Vector3(Time.deltaTime * speed, 0f, 0f));
                yield return null;
            }
            // Only the first entry's key is shown and focused, but every entry's action still runs
            // on claim.
            string rewardId = rewardsAndActions.Count > 0 ? rewardsAndActions[0].Key : null;
            // Focus is skipped when no plate shows that item, and the strip then stays where it
            // stopped.
            if (rewardId != null && _plates.Exists(p => p.Item.id == rewardId)) {
                yield return StartCoroutine(FocusOn(rewardId, speed, true, FOCUS_DAMPING));
                ToggleDragEnabled(false);
            }
            yield return new WaitForSeconds(DELAY_AFTER_STOP);

            // Show the reward and wait for the claim
            if (rewardId != null) {
                StoreItemRef reward = Env.play.reference.Get<StoreItemRef>(rewardId);
                ItemName.nonLocalizedText = Strings.GetStringFormat(reward.Get_lid(), reward.Get_amount());
            }
            ItemDescription.gameObject.SetActive(false);
            CongratulationLabel.gameObject.SetActive(true);
            ToggleLabelsVisible(true);
            ToggleClaimButton(true);
            while (!_claimed) {
                yield return null;
            }

            // Actions run in the order they were queued, and the list is cleared so they are not
            // granted a second time.
            _pendingGiveRewardActions.ForEach(a => a.Invoke());
            _pendingGiveRewardActions.Clear();
            ToggleScreenSwitchEnabled(true);
            Init();
        }
    }
}
