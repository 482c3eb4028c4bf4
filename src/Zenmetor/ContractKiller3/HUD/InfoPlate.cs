/*
 * Shows a colored text plate at a fixed world point that removes itself when its animation ends.
 * Init sets the text, color and point, and restarts the longest auto-play animation with a finish
 * handler that sends MessageInfoPlateRemove for this plate. LiveTime exposes that animation's
 * duration.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class InfoPlate : WorldPlate
    {
        public float LiveTime { get; private set; }

        public LabelLocalization Label;
        public UISprite Glow;
        public UIAnimationMoveAbsolute RandomizedAnimation;
        private UILabel _label;
        private UIAnimationAutoPlay _animationAutoPlay;

        private Vector3 _worldPos;

	    protected override void Awake ()
	    {
	        _animationAutoPlay = gameObject.GetComponent<UIAnimationAutoPlay>();
	        _label = Label.gameObject.GetComponent<UILabel>();
	        base.Awake();
	    }

        public void Init(Vector3 worldPos, string info, Color color)
        {
            _worldPos = worldPos;
            Label.nonLocalizedText = info;
            _label.color = color;
            Glow.color = color;
            Glow.UpdateAnchors();

            // Flips the sign of the current start offset with 50% chance, so each Init flips
            // relative to the previous value.
            RandomizedAnimation.from = RandomizedAnimation.from*(UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1);

            UIAnimation.UIAnimation animation = _animationAutoPlay.collectedAnimations.GetLongest();
            LiveTime = animation.totalDuration;
            // The handler is cleared before Stop and set only after it, so the removal message is
            // bound to the playback started below.
            animation.onFinish = null;
            _animationAutoPlay.Stop();
            animation.onFinish = delegate { GameMessenger.Get<MessageInfoPlateRemove>().Send(this); };
            _animationAutoPlay.Play();
            base.Init();
        }

        protected override Vector3? GetWorldPosition()
        {
            return _worldPos;
        }
    }
}
