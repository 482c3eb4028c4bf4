/*
 * Shared view for unit tags, made of a health readout and an animated description label, shown and
 * hidden through the HUDElementVisibility on the same object.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.UIAnimation;


namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent (typeof (HUDElementVisibility))]
	public class UnitTagCommonPart : MonoBehaviour
	{
		public UnitHealthInfo UnitHealthInfo;
		public LabelLocalization DescriptionLabel;
		
		private HUDElementVisibility _hudElementVisibility;
		

		private void Awake()
		{
			_hudElementVisibility = GetComponent<HUDElementVisibility>();
		}


		public void Init(DestructibleActor actor, string description)
		{
			// Binds the health readout to the given actor.
			UnitHealthInfo.Init(actor);
			UIAnimationPresets.SetTextAndAnimate(DescriptionLabel, description, 1f, 0f, 0.5f);
		}


		public void Show()
		{
			_hudElementVisibility.SetVisibility(true);
			// Refreshes the health readout each time the tag is shown.
			UnitHealthInfo.UpdateValue();
		}


		public void Hide()
		{
			_hudElementVisibility.SetVisibility(false);
		}
	}
}
