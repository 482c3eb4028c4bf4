/*
 * Parameter plate with a progress bar that shows the value as a fraction of the maximum for the
 * weapon's type.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class WeaponParameterPlate : ParameterPlate
	{
		public UISlider ProgressBar;

		protected float _maxValue;

		void Awake()
		{
			ProgressBar.value = 0.0f;
		}

		public void Init(PlayerWeaponDescriptor descriptor, string parameterId)
		{
			// This is set before base.Init because base.Init calls the overridden UpdateValue,
			// which divides by it. A value of 30 against a maximum of 120 fills the bar to 0.25,
			// and an infinite parameter fills it completely.
			_maxValue = PlayerWeaponDescriptor.GetMaxValueForType(parameterId, descriptor.type);
			base.Init(descriptor, parameterId);
		}

		public override void UpdateValue()
		{
			base.UpdateValue();
			if(_infoProvider.IsInfinityParameter(Id))
			{
				UIAnimationPresets.SetValueAndAnimate(ProgressBar, 1f);
			}
			else
			{
				UIAnimationPresets.SetValueAndAnimate(ProgressBar, _infoProvider.GetValue(Id) / _maxValue);
			}
		}
	}
}
