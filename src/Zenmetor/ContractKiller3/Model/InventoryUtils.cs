/*
 * Filters a list of upgrade ids down to the reference entries of type T whose upgradable_item_id
 * equals the given item id, keeping the input order.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
    public static class InventoryUtils
    {
        public static List<T> GetUpgradesRef<T>( IReference reference, List<string> allUpgrades, string itemId ) where T : UpgradeRef
        {
            List<T> upgrades = new List<T>();
            foreach(string u in allUpgrades)
            {
                T upgradeRef = reference.Find<T>(u);
                // An id that the reference cannot resolve as T is reported by this assertion.
                // Duplicate ids in allUpgrades produce duplicate entries in the result.
                Assertion.Check(upgradeRef != null, "Cannot find upgrade \"{0}\"", u);
                if(upgradeRef.upgradable_item_id == itemId)
                {
                    upgrades.Add(upgradeRef);
                }
            }
            return upgrades;
        }
    }
}
