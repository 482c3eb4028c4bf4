/*
 * Drives a lagging slider and a "current/max" label with no decimals; Awake hides the label.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class FractionBar : MonoBehaviour
	{
		public UILaggingSlider Bar;
		public LabelLocalization Fraction;

		private void Awake()
		{
			Fraction.gameObject.SetActive(false);
		}
		
		public void SetValue(float cur, float max)
		{
			Bar.value = cur / max;
			// Values under 1 show as 1. For example, 0.4 of 100 reads "1/100" while the bar sits
			// at 0.004.
			Fraction.nonLocalizedText = string.Format("{0:0}/{1:0}", cur < 1f ? 1f : cur, max);
		}
	}
}
