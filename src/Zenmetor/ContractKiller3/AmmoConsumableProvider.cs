/*
 * Tracks ammo that is backed by a countable inventory item. The constructor and Reload both read
 * the item's count from the game state's inventory. When hasMaxCapacity is false, that count is
 * capped at ammoCapacity. DecreaseAmmo consumes one inventory item per round unless bullets are
 * infinite. It raises lowAmmoEvent after any decrease that leaves nothing.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AmmoConsumableProvider : IAmmoProvider
    {
        public event System.Action lowAmmoEvent;
        
        private int _ammoCurrent;
        private int _ammoCapacity;

        private bool _infinityBullets;
        private bool _hasMaxCapacity;
        private CountableItem.Type _consumableType;
        
        public AmmoConsumableProvider(int ammoCapacity, bool infinityBullets, bool hasMaxCapacity, CountableItem.Type consumableType)
        {
            _consumableType = consumableType;
            _infinityBullets = infinityBullets;
            _hasMaxCapacity = hasMaxCapacity;
            _ammoCapacity = ammoCapacity;
            
        
            // With hasMaxCapacity true the full inventory count is used; otherwise it is capped.
            // For example, a capacity of 30 with 45 items gives 30.
            int value = Env.play.rules.gameState.Inventory.GetCountableItemCount(_consumableType.ToString());
            _ammoCurrent = _hasMaxCapacity ? value : Mathf.Min(_ammoCapacity, value);
        }

        public int ammoCurrent
        {
            get { return _ammoCurrent; }
        }

        public int ammoCapacity
        {
            get { return _ammoCapacity; }
        }

        public void DecreaseAmmo(int count)
        {
            if (!_infinityBullets)
            {
                // Items are consumed one at a time, so a count of 3 makes three ConsumeItem calls.
                for (int i = 0; i < count; i++)
                    GameplayController.ConsumeItem(Zenmetor.ContractKiller3.Model.CountableItem.id(_consumableType));
            }
            
            // The local count drops even with infinite bullets, but AnyAmmoLeft still returns true
            // in that case.
            _ammoCurrent -= count;

            CheckAmmo();
        }

        /// <summary>
        /// Refills only from what remains in the inventory, so consumed items are not restored.
        /// </summary>
        public void Reload()
        {
            int value = Env.play.rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(_consumableType));
            _ammoCurrent = _hasMaxCapacity ? value : Mathf.Min(_ammoCapacity, value);
        }
        
        public bool AnyAmmoLeft()
        {
            return _infinityBullets || _ammoCurrent > 0;
        }
        
        private void CheckAmmo()
        {
            if (!AnyAmmoLeft() && lowAmmoEvent != null)
            {
                lowAmmoEvent();
            }
        }
    }   
}
