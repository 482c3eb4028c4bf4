/*
 * Pairs a localized stat name with a value label that shows either one value or a current and an
 * upgraded value as "current -> upgraded".
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class DefensiveUnitInfoStat : MonoBehaviour {
		public const int HALF_HEIGHT = 70;

		public LabelLocalization Stat;
		public LabelLocalization Digits;

		public void Init(string nameId) {
			Stat.nonLocalizedText = Strings.GetString(nameId);
		}

		public void SetValue(string currentValue) {
			Digits.nonLocalizedText = currentValue;
		}

		/// <summary>
		/// Values are shown exactly as passed in, with no formatting or localization.
		/// </summary>
		public void SetValueRange(string currentValue, string upgradedValue) {
			Digits.nonLocalizedText = string.Format("{0} -> {1}", currentValue, upgradedValue);
		}
	}
}
