/*
 * Gameplay loading screen that, on start, picks a random background texture and a random character
 * prefab from tagged optional assets, then replays its UI animations. Loading may begin only once
 * those animations stop, and finishing the load skips the screen at once.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Used for showing during gameplay loading only.
    /// </summary>
    public class GameplayLoadingScreen : LoadingScreen
    {
        public QuadWidget Location;
        public Transform CharacterOffset;
        public UIAnimationAutoPlay Animations;
        public LabelLocalization Hint;

        public override void OnLoadComplete(Action onScreenSkipped)
        {
            onScreenSkipped.Invoke();
        }

        public override bool IsReadyToLoad()
        {
            // The base Update polls this, so the start-loading callback runs on the first frame
            // the intro animations are no longer playing.
            return !Animations.IsPlaying();
        }

        public override void OnNewLoadingHint(LoadingHintRef loadingHint)
        {
            Hint.nonLocalizedText = Strings.GetString(loadingHint.lid_hint);
        }

        /// <summary>
        /// Does not call base.Start, so this screen is not subscribed to LoadingProgressMessage.
        /// </summary>
        protected override void Start()
        {
            // select preset for loading screen

            var backAsset = Env.play.GetAvailableOptionalAssetsByTag("LoadingBack").GetRandom();
            var back = Utils.Load(backAsset.path) as Texture;
            Location.SetTexture(back);

            var characterAsset = Env.play.GetAvailableOptionalAssetsByTag("LoadingCharacter").GetRandom();
            var character = Utils.LoadAndInstantiate(characterAsset.path);
            Utils.PlaceUnder(character, CharacterOffset);

            gameObject.GetComponentInChildren<UIPanel>().Refresh();

            Animations.Rescan();
            Animations.Play();
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
