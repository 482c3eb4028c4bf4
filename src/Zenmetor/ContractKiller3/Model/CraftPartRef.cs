/*
 * On first use, finds every store item whose craft recipe lists this part as an ingredient, and
 * caches that list until Refresh clears it; the weapon and drone checks run over that list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class CraftPartRef : EntityRef, IAlwaysAddableRef, ICountableRef, IOverridableRef
    {
        public string icon_path;
        private List<StoreItemRef> _linkedStoreItems = null;

        public virtual void Refresh()
        {
            _linkedStoreItems = null;
        }

        public List<StoreItemRef> linkedStoreItems
        {
            get
            {
                if (_linkedStoreItems == null)
                {
                    // Needs reference to be set by CacheReference first. Store items without a
                    // recipe id are skipped before their recipe is looked up.
                    _linkedStoreItems = reference.GetAll<StoreItemRef>().Where(s => s.Get_recipe_id() != null
                        && reference.Get<CraftRecipeRef>(s.Get_recipe_id()).ingredients.Any(i => i.craftPartId == id)).ToList();
                }

                return _linkedStoreItems;
            }            
        }

        /// <summary>
        /// All is true on an empty list, so a part linked to no store item counts as both a weapon
        /// part and a drone part.
        /// </summary>
        public bool IsWeaponPart()
        {
            return linkedStoreItems.All(s => s.item is PlayerWeaponRef);
        }

        public bool IsDronePart()
        {
            return linkedStoreItems.All(s => s.item is InventoryDroneRef);
        }
    }
}
