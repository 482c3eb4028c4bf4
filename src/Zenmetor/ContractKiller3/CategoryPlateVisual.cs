/*
 * Drives a category plate in a menu. Init sets the localized title and keeps the click callback.
 * Awake gathers the child animations with id "appear" and staggers them by position.
 * PlayAppearAnimation runs them and switches the icon to the highlight material once the longest
 * one finishes. Awake has to run before PlayAppearAnimation so that the list is filled.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CategoryPlateVisual : MonoBehaviour 
	{
		public LabelLocalization Name;

		public UIAnimation.UISpriteCustom Icon;
		public BadgeVisual Badge;

		public Material AtlasWithHighlight;

		private UIAnimationList _appearAnimations = new UIAnimationList(32);


		Action _onClick;
		string _lid;

		public void Init(Action onClick, string lid)
		{
			_onClick = onClick;
			_lid = lid;

			Name.nonLocalizedText = Strings.GetString(_lid);
		}

		public void PlayAppearAnimation()
		{
			_appearAnimations.ForcePlay();

			// Assigning onFinish replaces any earlier handler on that animation, so repeated plays
			// do not stack material swaps.
			_appearAnimations.GetLongest().onFinish = delegate {
				Icon.overrideMaterial = AtlasWithHighlight;
				GetComponent<UIPanel>().Refresh();
			};
		}

		public void OnClick()
		{
			LangUtils.InvokeEvent(_onClick);
		}

		void Awake()
		{
			_appearAnimations.PopulateFrom(gameObject, true, a => a.id == "appear");
			// Plates lower and further left start later. An x+y of 0 gives InverseLerp 0.5 and a
			// 0.175 s delay. An x+y of 1000 or more gives 0, and -1000 or less gives the full 0.35
			// s.
			float delay = (1f - Mathf.InverseLerp(-1000, 1000, transform.localPosition.x + transform.localPosition.y)) * 0.35f;
			delay = Mathf.Max(delay, 0f);
			_appearAnimations.ForEach(a => { 
				a.delayAfterStart += delay;
				a.skipFramesAfterStart = 2;
			});
			// Every appear animation runs 1.6 times faster, so 0.8 s becomes 0.5 s.
			_appearAnimations.ForEach(a => { a.duration /= 1.6f; });
		}

		public void RefreshBadge(string lidBadge, string badgeColor, string textColor)
		{
			Badge.Refresh(Strings.GetString(lidBadge), badgeColor, textColor);
		}
	}
}
