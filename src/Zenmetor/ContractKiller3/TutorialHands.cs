/*
 * Shows and hides the tutorial hands through animation clips. Show activates the object and plays
 * AnimShow. Hide only plays AnimHide; the object is deactivated when OnHideCompleted is called.
 * Each Update copies _alpha onto the sprite.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Animation))]
    public class TutorialHands : MonoBehaviour, ITutorialEntity
    {
        public UISprite Hands;

        public AnimationClip AnimShow;
        public AnimationClip AnimHide;

        [HideInInspector]
        public float _alpha;

        private Animation _anim;

        public void Show()
        {
            gameObject.SetActive(true);
            _anim.Play(AnimShow.name);
        }

        public void Hide()
        {
            _anim.Play(AnimHide.name);
        }

        public void OnHideCompleted()
        {
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            _anim = GetComponent<Animation>();
        }

        private void Update()
        {
            Hands.alpha = _alpha;
        }

        private void OnDestroy()
        {
            _anim = null;
        }

        /// <summary>
        /// Activate and Deactivate do nothing; visibility is controlled through Show and Hide.
        /// </summary>
        public void Activate()
        {
        }

        public void Deactivate()
        {
        }
    }
}
