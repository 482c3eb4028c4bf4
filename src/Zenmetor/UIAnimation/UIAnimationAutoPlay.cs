/*
 * Groups UIAnimation components into one UIAnimationList so they can be played, paused, resumed
 * and stopped together, optionally on enable or activate, and stopped on disable. Rescan, run in
 * Awake, starts from the animations array and adds those found on each listed game object, or also
 * on its children when seekChildrens is set, filtered by an id substring.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationAutoPlay : MonoBehaviour
    {
        [HideInInspector]
        public UIAnimation[] animations = new UIAnimation[0];

        [HideInInspector]
        public GameObject[] gameObjects = new GameObject[0];

        public bool seekChildrens = false;

        public bool playOnEnable = false;

        public bool playOnActivate = false;

        public bool restartIfPlaying = false;

        public bool stopOnDisable = false;

        public string filterById = string.Empty;

        /// <summary>
        /// Each Rescan replaces this list, so collectedAnimations returns whichever instance is
        /// current.
        /// </summary>
        UIAnimationList _animations = new UIAnimationList(0);

        public UIAnimationList collectedAnimations {
            get {
                return _animations;
            }
        }

        void Awake () {
            Rescan ();
        }

        public void Rescan () {
            // Rebuilds rather than appends, so Rescan must be called again after changing
            // animations, gameObjects or filterById.
            _animations = new UIAnimationList(animations);

            foreach (GameObject gameObject in gameObjects) {
                if (gameObject == null) {
                    continue;
                }
                var subAnimations = seekChildrens ?
                    gameObject.GetComponentsInChildren <UIAnimation>() : gameObject.GetComponents <UIAnimation>();
                foreach (var subAnimation in subAnimations) {
                    if (subAnimation == null) {
                        continue;
                    }
                    // With a filter set, animations whose id is null or does not contain it are
                    // skipped; for example, the filter "show" keeps "panel_show_in". An empty
                    // filter keeps everything.
                    if (string.IsNullOrEmpty(filterById) == false && (subAnimation.id == null || (subAnimation.id.Contains(filterById) == false))) {
                        continue;
                    }
                    _animations.Add(subAnimation);
                }
            }
        }

        private void OnEnable () {
            if (playOnEnable) {
                Play ();
            }
        }

        /// <summary>
        /// Reached only through a message named OnActivate, which Unity does not send on its own.
        /// </summary>
        private void OnActivate () {
            if (playOnActivate) {
                Play ();
            }
        }

        private void OnDisable () {
            if (stopOnDisable) {
                Stop ();
            }
        }

        public void Stop () {
            _animations.Stop ();
        }

        public void Pause () {
            _animations.Pause ();
        }

        public void Resume () {
            _animations.Resume ();
        }

        public bool IsPlaying () {
            return _animations.IsPlaying();
        }

        public void Play () {
            // Running animations are stopped first, so Play starts them again instead of acting on
            // animations already in progress.
            if (restartIfPlaying) {
                _animations.Stop ();
            }
            _animations.Play();
        }
    }
}
