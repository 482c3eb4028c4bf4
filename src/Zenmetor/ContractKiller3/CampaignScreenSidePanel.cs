/*
 * Base for campaign-screen panels that slide in from the right while fading in, and slide out and
 * remove themselves on hide. Subclasses supply their size and mission setup. Awake uses that size
 * to place the panel flush against the screen's right edge, and its hidden spot one panel width
 * beyond it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public abstract class CampaignScreenSidePanel : UIElement {
		protected PVECampaignScreen _campaignScreen;

		UIAnimationAlphaPanel _animationAlpha;
		UIAnimationMoveAbsolute _animationMove;

		Vector3 _localPos;
		Vector3 _offScreenPos;

		public abstract Vector2 GetSize();
		public abstract void Init(MissionRef mission, bool cheat);

		/// <summary>
		/// With no parent screen the instance is still created, but it is neither attached nor
		/// bound to a screen.
		/// </summary>
		protected static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen, string path) {
			var instance = Create<CampaignScreenSidePanel>(path);
			if (parentScreen != null) {
				parentScreen.AttachElement(instance);
				instance.transform.parent = parentScreen.transform;
				instance.transform.localScale = Vector3.one;
				instance._campaignScreen = parentScreen;
			}
			return instance;
		}

		bool _firstShow = true;

		public void Show(float delay) {
			// On the first show, both animations skip two frames before starting.
			_animationMove.Setup(_offScreenPos, _localPos, delay, 0.5f, Interpolators.EasingType.CircularOut).SetSkipFrame(_firstShow ? 2 : 0).ForcePlay(null);
			_animationAlpha.Setup(0, 1, delay, 0.3f, Interpolators.EasingType.Linear).SetSkipFrame(_firstShow ? 2 : 0).ForcePlay();

			_firstShow = false;
		}

		public void Hide() {
			// The slide starts from the current position, so hiding during a show slides out from
			// wherever the panel is. The panel is removed only when the move finishes.
			_animationMove.Setup(transform.localPosition, _offScreenPos, 0, 0.5f, Interpolators.EasingType.CircularOut).
				ForcePlay(()=>{
					Remove();
				});
			_animationAlpha.Setup(_animationAlpha.panel.alpha, 0, 0, 0.3f, Interpolators.EasingType.Linear).ForcePlay();

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
		}

		public bool IsAnimating() {
			return _animationMove.isPlaying;
		}

		public virtual void OnPlayButton() {
		}

		void Awake() {
			// GetSize is called during Awake, so subclasses must be able to report their size
			// before any Init.
			_localPos = new Vector3(Utils.GetWidth() / 2 - GetSize().x / 2f, 0, 0);
			_offScreenPos = new Vector3(_localPos.x + GetSize().x, 0, 0);

			_animationAlpha = gameObject.AddComponent<UIAnimationAlphaPanel>();
			_animationMove = gameObject.AddComponent<UIAnimationMoveAbsolute>();
		}
	}
}
