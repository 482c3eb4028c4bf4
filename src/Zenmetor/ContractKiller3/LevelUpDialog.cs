/*
 * Level-up dialog. It shows the previous and new level, lays out plates for the nonzero currency
 * rewards, and plays the level-up animation and sound. Create counts the nonzero rewards among sc,
 * hc and tc, and picks the matching set of slots. The Start coroutine reveals the rewards block
 * once the longest collected animation finishes. OnContinueTapped closes the dialog before running
 * the continue callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LevelUpDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/LevelUpDialog";

        public LabelLocalization LevelPrevLabel;
        public LabelLocalization LevelNewLabel;
        public GameObject RewardsBlock;
        public UIAnimationAutoPlay LevelUpAnimation;

        private Action _onContinue;

        public List<Transform> OneRewardPlatesPositions = new List<Transform>();
        public List<Transform> TwoRewardPlatesPositions = new List<Transform>();
        public List<Transform> ThreeRewardPlatesPositions = new List<Transform>();

        public static LevelUpDialog Create(int level, RewardRef reward, Action onContinue)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as LevelUpDialog;
            // The previous level is shown as level - 1; for example, reaching level 5 shows "4"
            // and then "5".
            dialog.LevelPrevLabel.nonLocalizedText = (level - 1).ToString();
            dialog.LevelNewLabel.nonLocalizedText = level.ToString();

            var cnt = 0;
            // Counts the nonzero rewards, from 0 to 3, to choose which prefab slot set to use.
            // When no reward is nonzero, no plates are created or animated.
            if (reward.sc > 0) cnt++; if (reward.hc > 0) cnt++; if (reward.tc > 0) cnt++;
            if (cnt > 0)
            {
                List<Transform> positions = null;
                switch (cnt)
                {
                    case 1: positions = dialog.OneRewardPlatesPositions; break;
                    case 2: positions = dialog.TwoRewardPlatesPositions; break;
                    case 3: positions = dialog.ThreeRewardPlatesPositions; break;
                }

                var index = 0;
                // Plates are placed in the order sc, tc, hc, sharing one index by ref. With only
                // sc and hc, the slot set is TwoRewardPlatesPositions, and sc is placed before hc.
                if (reward.sc > 0) RewardPlate.CreatePlate(ref index, positions, "GUI/Menu/Prefabs/SCRewardPlate", reward.sc);
                if (reward.tc > 0) RewardPlate.CreatePlate(ref index, positions, "GUI/Menu/Prefabs/TCRewardPlate", reward.tc);
                if (reward.hc > 0) RewardPlate.CreatePlate(ref index, positions, "GUI/Menu/Prefabs/HCRewardPlate", reward.hc);

                foreach (var p in positions)
                {
                    // Every slot in the chosen set scales down from 2 to 1 and fades in from 0 to
                    // 1, with its children included in the alpha.
                    p.gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(2, 1, 0, 0.4f, Interpolators.EasingType.CircularOut).Play();
                    var a = p.gameObject.AddComponent<UIAnimationAlpha>();
                    a.Setup(0, 1, 0, 0.4f, Interpolators.EasingType.CircularOut);
                    a.animateChildren = true;
                    a.Play();
                }
            }

            Env.gameAnalytics.NAV__NAVIGATION("level_up");

            dialog._onContinue = onContinue;
            dialog.Init();
            return dialog;
        }

        IEnumerator Start()
        {
            // Waits until the end of the first frame before hooking and starting the animation.
            yield return new WaitForEndOfFrame();

            // Only the longest collected animation reveals RewardsBlock, so the rewards appear
            // when the whole sequence has played.
            LevelUpAnimation.collectedAnimations.GetLongest().onFinish = () => { RewardsBlock.SetActive(true); };
            LevelUpAnimation.Play();
            // Effect sounds are paused for 0.5, and then the "level_up" effect is played; the
            // effect handle is disposed when the using block ends.
            Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.EFFECT);
            using (var effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("level_up"))
            {
                effect.Play();
            }
        }

        public void OnContinueTapped()
        {
            // The dialog is destroyed first, and only then is the continue callback invoked.
            Destroy();
            LangUtils.InvokeEvent(_onContinue);
        }
    }
}
