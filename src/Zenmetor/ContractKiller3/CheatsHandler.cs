/*
 * Offers two entry points for showing cheat menus; both methods do nothing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CheatsHandler : MonoBehaviour
    {
        public void ShowMenuCheats()
        {
        }

        public void ShowHUDCheats()
        {
        }
    }
}
