/*
 * Parameter plate with a selection highlight and an extra-value label for previewing an upgrade's
 * change. Both parts are optional and skipped when unassigned.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class UpgradeParameterPlate : ParameterPlate
	{
		public LabelLocalization AdditionalValue;
		public GameObject Selected;

		private float _lockX;

		public void Select(float additionalValue)
		{
			if (AdditionalValue != null)
			{
				// Zero clears the text, negatives keep their own minus sign, and positives get a
				// plus: 1.5 shows "+1.5".
				if (additionalValue == 0)
				{
					AdditionalValue.nonLocalizedText = string.Empty;
				}
				else if (additionalValue < 0)
				{
					AdditionalValue.nonLocalizedText = additionalValue.ToString();
				}
				else
				{
					AdditionalValue.nonLocalizedText = string.Format("+{0}", additionalValue);
				}
			}
			if (Selected != null)
			{
				Selected.SetActive(true);
			}
		}

		public void Unselect()
		{
			if (AdditionalValue != null)
			{
				AdditionalValue.nonLocalizedText = string.Empty;
			}
			if (Selected != null)
			{
				Selected.SetActive(false);
			}
		}

		void Awake()
		{
		}
	}
}
