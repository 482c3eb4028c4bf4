/*
 * Shows a PVP event's milestone rewards: a slider for how far the player's points have moved
 * through the reward thresholds, a tick line per reward, and one reward plate per reward in a
 * grid. `Init` loads and sorts the rewards, stores the scroll view and grid that `Start` and
 * `OnEnable` use, and rebuilds the tick lines. `OnEnable` rebuilds the reward plates each time the
 * page is activated. Points come from `AP` or `bracketEventPoints`, depending on the event type.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class MilestonesPage : MonoBehaviour
    {
        public LabelLocalization PointsLabel;
        public UISlider Slider;
        public Transform LinesParent;
        public GameObject ScoreLinePrefab;
        public GameObject RewardsPlatePrefab;
        public LabelLocalization statusLabel;
        private List<PVPEventRewardRef> _rewards;
        private List<GameObject> _plates;
        private List<GameObject> _rewardPlates = new List<GameObject>();
        private UIScrollView _scrollView;
        private UIGrid _uiGrid;
        private PVPEventRef.EventType _eventType;


        void Start()
        {
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        void OnEnable()
        {
            // Until `Init` has loaded rewards, there is nothing to build.
            if (_rewards == null) return;
            int pointsEarned = 0;
            // Any other event type leaves points at 0.
            switch (_eventType)
            {
                case PVPEventRef.EventType.PVPEvent:
                    pointsEarned = Env.play.rules.gameState.AP;
                    break;
                case PVPEventRef.EventType.PVPBracketEvent:
                    pointsEarned = Env.play.rules.gameState.bracketEventPoints;
                    break;
            }

            // `DestroyImmediate` removes the old plates at once, so the following `Reposition`
            // does not lay them out.
            foreach (GameObject go in _rewardPlates)
            {
                DestroyImmediate(go);
            }
            _rewardPlates.Clear();
            // Plates are created from the highest score down. Since the list is ascending, `i ==
            // 0` flags the lowest-score reward as grand.
            for (int i = _rewards.Count - 1; i >= 0; i--)
            {
                PVPEventRewardRef reward = _rewards[i];
                CreateRewardsPlate(reward, i == 0, pointsEarned);
                _uiGrid.Reposition();
            }
            _scrollView.ResetPosition();
        }

        public void Init(string id, UIScrollView scrollView, UIGrid uiGrid, PVPEventRef.EventType evtType)
        {
            _eventType = evtType;
            _scrollView = scrollView;
            _uiGrid = uiGrid;
            statusLabel.gameObject.SetActive(false);
            PointsLabel.gameObject.SetActive(true);
            Slider.gameObject.SetActive(true);
            // Rewards with a non-positive score are dropped. Ascending order lets `InitSlider`'s
            // `FindLast` and `Find` pick the neighbouring thresholds.
            _rewards = Env.play.rules.GetRewardsForEvent(id, Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId).FindAll(r =>
                                                                                                                                            {
                                                                                                                                                return r.score > 0;
                                                                                                                                            });
            _rewards.Sort((x, y) => x.score.CompareTo(y.score));
            // Tick lines from an earlier `Init` are destroyed; reward plates are rebuilt
            // separately in `OnEnable`.
            if (_plates != null)
            {
                while (_plates.Count > 0)
                {
                    GameObject go = _plates[0].gameObject;
                    DestroyImmediate(go);
                    _plates.RemoveAt(0);
                }
            }
            else
            {
                _plates = new List<GameObject>();
            }
            InitSlider();
        }

        void InitSlider()
        {
            int pointsEarned = 0;
            switch (_eventType)
            {
                case PVPEventRef.EventType.PVPEvent:
                    pointsEarned = Env.play.rules.gameState.AP;
                    PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_AP_EARNED_DIGIT", pointsEarned);
                    break;
                case PVPEventRef.EventType.PVPBracketEvent:
                    pointsEarned = Env.play.rules.gameState.bracketEventPoints;
                    PointsLabel.nonLocalizedText = Strings.GetStringFormat("LID_BRACKETPOINTS_EARNED_DIGIT", pointsEarned);
                    break;
            }
            PVPEventRewardRef currReward = _rewards.FindLast(g => g.score <= pointsEarned); // current score is in the last reward earned
            PVPEventRewardRef nextReward = _rewards.Find(g => g.score > pointsEarned); // next one is the first one higher than the current score.
            float sliderValue = 1.0f;
            if (nextReward != null)
            {
                float currProgress = 0.0f;
                long currRewardScore = 0;
                if (currReward != null)
                {
                    currRewardScore = currReward.score;
                    currProgress = currReward.progress;
                }
                float nextProgress = nextReward.progress;
                long nextRewardScore = nextReward.score;
                // Example: current reward at score 100 and progress 0.25, next at 300 and 0.5,
                // with 200 points. `InverseLerp` gives 0.5, so the slider is 0.375. Below the
                // first reward, the span starts at score 0, progress 0. Past the last reward, the
                // slider stays 1.
                sliderValue = Mathf.Lerp(currProgress, nextProgress, Mathf.InverseLerp((float)currRewardScore, (float)nextRewardScore, (float)pointsEarned));
            }
            Slider.value = sliderValue;

            foreach (PVPEventRewardRef reward in _rewards)
            {
                _plates.Add(CreateScoreLineAt(reward.progress));
            }
        }

        GameObject CreateScoreLineAt(float progress)
        {
            GameObject scoreLine = Utils.Instantiate(ScoreLinePrefab);
            Transform scoreLineTransform = scoreLine.transform;
            scoreLineTransform.parent = LinesParent;
            Vector3 linePosition = Vector3.zero;
            // Maps progress 0..1 onto the foreground width around the centre: width 400 and
            // progress 0.25 give x = -100.
            linePosition.x = Mathf.RoundToInt(Slider.foregroundWidget.width * (progress - 0.5f));
            scoreLineTransform.localPosition = linePosition;
            scoreLineTransform.localScale = Vector3.one;
            return scoreLine;
        }

        void CreateRewardsPlate(PVPEventRewardRef reward, bool grand, long pEarned)
        {
            long score = reward.score;
            // A reward counts as earned once points reach its score.
            bool earned = pEarned >= score;
            GameObject goodies = Utils.Instantiate(RewardsPlatePrefab);
            _rewardPlates.Add(goodies);
            Utils.PlaceUnderAndApplyLayer(goodies, _uiGrid.transform);
            PVPEventScoreRewardsPlate plate = goodies.GetComponent<PVPEventScoreRewardsPlate>();
            plate.Init(reward.store_item_ids, earned, grand, score, _scrollView, _eventType);
        }
    }
}
