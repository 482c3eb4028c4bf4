/*
 * Tutorial loading screen that, once loading completes, plays intro phrases from a man or girl
 * speaker, each typed out and held until a tap. A coroutine started in Start waits for
 * OnLoadComplete and then walks the phrases; OnClick, or Env.isTutorialText seen in Update, first
 * cuts typing short and then advances. The completion callback runs only after the last phrase,
 * not immediately as in SimpleLoadingScreen.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialLoadingScreen : SimpleLoadingScreen
    {
        public GameObject TapToContinueLabel;

        public GameObject LoadingIcon;

        public GameObject ManBlock;
        public UIAnimationAutoPlay ManBlockAnimations;
        public LabelLocalization ManLabel;

        public GameObject GirlBlock;
        public UIAnimationAutoPlay GirlBlockAnimations;
        public LabelLocalization GirlLabel;

        private bool _isSkipped;
        private Action _onScreenSkipped;
        private bool _loadCompleted;

        // Use this for initialization
        protected override void Start()
        {
            base.Start();
            StartCoroutine(StoryCoroutine());   
        }

        protected override void Update()
        {
            if (Env.isTutorialText)
            {
                // Treats the flag as one tap and clears it so it counts once.
                OnClick();
                Env.isTutorialText = false;
            }

            base.Update();
        }

        protected override void OnDestroy()
        {
            _onScreenSkipped = null;
            base.OnDestroy();
        }

        private IEnumerator StoryCoroutine()
        {
            _onScreenSkipped = null;
            _loadCompleted = false;
            TapToContinueLabel.SetActive(false);

            LoadingIcon.SetActive(true);

            ManBlock.SetActive(false);
            GirlBlock.SetActive(false);

            // Polls once per frame until OnLoadComplete sets the flag, with the loading icon
            // visible meanwhile.
            while(!_loadCompleted)
            {
                yield return new WaitForEndOfFrame();
            }

            // wait for showing game context menu
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            LoadingIcon.SetActive(false);

            // Only references tagged intro, sorted by their order field; with none, the callback
            // fires right after loading.
            var phrases = Env.play.reference.GetAll<LoadingIntroRef>()
                                              .Where(r => r.tag == "intro")
                                              .OrderBy(r => r.order);

            foreach(LoadingIntroRef phrase in phrases)
            {
                TapToContinueLabel.SetActive(false);

                bool isMan = (phrase.speaker == LoadingIntroRef.Speaker.Man);

                ManBlock.SetActive(isMan);
                GirlBlock.SetActive(!isMan);
                LabelLocalization label = isMan ? ManLabel : GirlLabel;
                // Adds the typing animation on first use and reuses it for later phrases on the
                // same label.
                UIAnimationTypingText anim = label.gameObject.AddMissingComponent<UIAnimationTypingText>();

                anim.Stop();

                label.nonLocalizedText = Strings.GetString(phrase.lid_text);
                anim.Setup(0.5f, 2f, Interpolators.EasingType.Linear);
                anim.speed = 30.0f;
                anim.Play();

                // Reset so a tap from the previous phrase does not cut this one short.
                _isSkipped = false;
                while (anim.isPlaying && !_isSkipped)
                {
                    yield return new WaitForEndOfFrame();
                }

                anim.Stop();
                ManBlockAnimations.Stop();
                GirlBlockAnimations.Stop();
                TapToContinueLabel.SetActive(true);


                // Reset again so the tap that ended typing does not also advance; the next tap
                // moves on.
                _isSkipped = false;
                while (!_isSkipped)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            LangUtils.InvokeEvent(_onScreenSkipped);

            yield return null;
        }


        public void OnClick()
        {
            _isSkipped = true;
        }

        /// <summary>
        /// Reached through LoadingScreen.LoadComplete; it only records the callback and unblocks
        /// the coroutine.
        /// </summary>
        public override void OnLoadComplete(Action onScreenSkipped)
        {
            _loadCompleted = true;
            _onScreenSkipped = onScreenSkipped;
        }
    }
}
