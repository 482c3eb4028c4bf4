/*
 * Shows a chapter's progress toward its boss: lit intel bars, one boss status icon and a label,
 * with the plate sliding in from the left and out again. `Init` counts the intel of all missions
 * in the chapter. When a last completed mission is passed, counting uses the caller's list without
 * it, so the plate first shows the state before that mission. `TryPlayAnimation` then flies an
 * intel icon from the mission node to the first unlit bar. When it finishes, it calls `Init` again
 * with nulls to reveal the new state. `IsAnimating` reports whether that sequence, kept in
 * `_animations`, is still playing.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
    public class IntelPlate : MonoBehaviour
    {
        public GameObject CollectAll;
        public LabelLocalization BossInfo;
        public GameObject IntelBarsContainer;
        public UIWidget[] IntelBars;
        public GameObject IconBossFoundAvailable;
        public GameObject IconBossFoundUnavailable;
        public GameObject IconBossKilled;
        public GameObject AnimatedIntel;

        private UIAnimationList _animations = new UIAnimationList(16);
        private ChapterRef _chapter;
        private MissionRef _lastCompletedMission;
        /// <summary>
        /// Starts true, so `Show` does nothing until a `Hide` has moved the plate away.
        /// </summary>
        private bool _isShown = true;
        private Vector3 _localPos;

        /// <summary>
        /// Hidden position: 600 units left of the resting position captured in `Awake`.
        /// </summary>
        Vector3 offScreenPos { get { return _localPos + new Vector3(-600, 0, 0); } }

        void Awake()
        {
            _localPos = transform.localPosition;
        }

        public void Init(ChapterRef currentChapter, MissionRef lastCompletedMission, List<CompletedMissionData> completedMissionsExceptLast)
        {
            _chapter = currentChapter;
            _lastCompletedMission = lastCompletedMission;
            // With a null last mission, the player's full completed list is used instead.
            var completedMissions = lastCompletedMission != null ? completedMissionsExceptLast : Env.play.rules.gameState.PlayerData.CompletedMissions_02;
            // `Where` is deferred, so this query is re-run each time it is used below.
            var missionsInChapter = Env.play.reference.GetAll<MissionRef>().Where(m => m.chapter_ref == currentChapter);
            // `First` throws if the chapter has no boss mission.
            var bossMission = missionsInChapter.First(m => m.mission_type == MissionType.boss);
            // Total intel across the chapter, e.g. missions with intel 1, 2 and 0 give 3.
            var totalIntelInChapter = missionsInChapter.Select(m => m.intel).Sum();
            var collectedIntelInChapter = missionsInChapter.Where(m => m.intel > 0 && Env.play.rules.IsMissionCompleted(m.id, completedMissions)).Select(m => m.intel).Sum();

            SetupIntelBar(collectedIntelInChapter, totalIntelInChapter);

            var isBossMissionShown = Env.play.IsMissionShown(bossMission.id, completedMissions);
            var isBossRequirementsMet = Env.play.rules.IsMissionRequirementsMet(bossMission.id);
            var isBossMissionCompleted = Env.play.rules.IsMissionCompleted(bossMission.id, completedMissions);

            // Every indicator is cleared first, so only the chosen branch's items stay visible.
            IntelBarsContainer.SetActive(false);
            CollectAll.SetActive(false);
            IconBossFoundAvailable.SetActive(false);
            IconBossFoundUnavailable.SetActive(false);
            IconBossKilled.SetActive(false);
            string text = string.Empty;
            if (isBossMissionCompleted)
            {
                IconBossKilled.SetActive(true);
                text = Strings.GetString("LID_BOSS_KILLED");
            }
            else if (isBossMissionShown && isBossRequirementsMet)
            {
                IconBossFoundAvailable.SetActive(true);
                IntelBarsContainer.SetActive(true);
                text = Strings.GetString("LID_BOSS_FOUND");
            }
            else
            {
                // `CollectAll` appears only while the boss mission is not shown yet. A shown boss
                // with unmet requirements gets just the unavailable icon and the bars.
                CollectAll.SetActive(!isBossMissionShown);
                IconBossFoundUnavailable.SetActive(true);
                IntelBarsContainer.SetActive(true);
                text = Strings.GetString("LID_BOSS_FOUND");
            }

            // Skips the text animation when re-running `Init` produces the same text.
            if (BossInfo.nonLocalizedText != text)
            {
                UIAnimationPresets.SetTextAndAnimate(BossInfo, text, 0.3f, 0.1f, 0.5f);
            }

            Show();
        }

        public void Show()
        {
            Show(0);
        }

        public void Show(float delay)
        {
            // The guards in `Show` and `Hide` make repeated calls no-ops.
            if (_isShown) { return; }
            gameObject.SetActive(true);
            gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(offScreenPos, _localPos, delay, 0.5f, EasingType.CircularOut).ForcePlay(null);
            _isShown = true;
        }

        public void Hide()
        {
            if (!_isShown) { return; }
            // The object is deactivated only after the slide-out finishes.
            gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(_localPos, offScreenPos, 0, 0.5f, EasingType.CircularOut).ForcePlay(() => { gameObject.SetActive(false); });
            _isShown = false;
        }

        public void TryPlayAnimation(MissionNodePlate completedMissionNode)
        {
            _animations.Clear();
            // Plays only for a mission of this chapter. `_lastCompletedMission` is cleared by the
            // re-`Init` in the callback, so the sequence runs once.
            if (_lastCompletedMission != null && _lastCompletedMission.chapter_ref == _chapter)
            {
                if (_lastCompletedMission.intel > 0)
                {
                    UIWidget newWidget = null;
                    foreach (var widget in IntelBars)
                    {
                        // `SetupIntelBar` lights bars from the start of the array, so the first
                        // bar below full alpha is the next one to fill.
                        if (widget.alpha < 1.0f)
                        {
                            newWidget = widget;
                            break;
                        }
                    }
                    if (newWidget != null)
                    {
                        AnimatedIntel.SetActive(true);
                        // Converts the node's world position into the icon's parent space, so the
                        // flight starts over the node.
                        var localPos = AnimatedIntel.transform.parent.InverseTransformPoint(completedMissionNode.transform.position);
                        // Timeline: scale 1 to 3 in 0.8s. At 1.3s it scales back to 1 and moves to
                        // the bar, both ending at 2.6s. A last 1 to 1.2 scale step starts at 2.6s.
                        // Each scale step gets its own component via `AddComponent`.
                        _animations.Add(AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(1.0f, 3.0f, 0, 0.8f, EasingType.CircularOut).Play());
                        _animations.Add(AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(3.0f, 1.0f, 0, 1.3f, EasingType.ExponentialOut).SetDelayBeforeStart(1.3f).Play());
                        _animations.Add(AnimatedIntel.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(localPos, newWidget.transform.localPosition, 1.3f, 1.3f, EasingType.ExponentialOut).Play());
                        _animations.Add(AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(1.0f, 1.2f, 0, 0.5f, EasingType.CircularIn).SetLoopParameters(true, false).SetDelayBeforeStart(2.6f).Play());
                        _animations.GetLongest().onFinish = () =>
                        {
                            AnimatedIntel.SetActive(false);
                            // Recounts from the player's full completed list, lighting the new bar
                            // and updating the icons.
                            Init(_chapter, null, null);
                            // After the re-init, at most one of the two found icons is active.
                            // That icon pops in with a scale and fade.
                            var activeForeverIcon = IconBossFoundAvailable.activeSelf ? IconBossFoundAvailable : (IconBossFoundUnavailable.activeSelf ? IconBossFoundUnavailable : null);
                            if (activeForeverIcon != null)
                            {
                                activeForeverIcon.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(2.0f, 1.0f, 0, 0.5f, EasingType.CircularOut).Play();
                                activeForeverIcon.AddMissingComponent<UIAnimationAlpha>().Setup(0.0f, 1.0f, 0, 0.5f, EasingType.Linear).Play();
                            }
                        };
                    }
                }
                else if (_lastCompletedMission.mission_type == MissionType.boss)
                {
                    // A boss mission without intel has no flight; the plate just refreshes, e.g.
                    // to the killed state.
                    this.Init(_chapter, null, null);
                }
            }
        }

        public bool IsAnimating()
        {
            return _animations.IsPlaying();
        }

        void SetupIntelBar(int now, int total)
        {
            foreach (var intelBar in IntelBars)
            {
                // `now` and `total` count down together. With `now` 2, `total` 4 and six bars:
                // bars 0–1 are lit at alpha 1, bars 2–3 are dim at 0.3, and bars 4–5 are hidden.
                intelBar.alpha = now > 0 ? 1.0f : 0.3f;
                intelBar.gameObject.SetActive(total > 0);
                --now;
                --total;
            }
        }
    }
}
