/*
 * Inventory class that keeps a private list of IInventoryItem entries.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3 {

    public class Inventory {
        private List<IInventoryItem> _items;


    }
}
