/*
 * Refreshes the ConsumableAmountLabel on the same object once in Start; RequireComponent makes
 * sure that component exists.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent(typeof(ConsumableAmountLabel))]
	public class ConsumableAmountLabelInitializer : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<ConsumableAmountLabel>().UpdateLabel();
		}
	}
}
