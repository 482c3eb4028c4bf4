/*
 * Score marker on the VIP event track: prints the amount and hides the regular visuals when it is
 * the final marker.
 */
using Zenmetor.Localization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventScorePlate : MonoBehaviour
    {
        public LabelLocalization Amount;
        public GameObject Regular;

        public void Init(int amount, bool isFinal)
        {
            Amount.nonLocalizedText = amount.ToString();
            Regular.SetActive(!isFinal);
        }
    }
}
