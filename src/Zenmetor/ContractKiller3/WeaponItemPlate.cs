/*
 * Store list plate for a weapon. After the base content update, it shows the equipped, owned or
 * locked marker from the inventory and player level. It tints both glows and the border orange for
 * items with a craft recipe and blue for the rest.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponItemPlate : StoreItemPlate
	{
		public GameObject Owned = null;
		public GameObject Equipped = null;
		public GameObject Locked = null;
		
		public UISprite Glow1 = null;
		public UISprite Glow2 = null;
        public UIButton BorderButton = null;

        /// <summary>
        /// Colour channels are 0 to 255 with alpha last; the regular palette is cyan and blue.
        /// </summary>
        private readonly Color Glow1ColorRegular = UIUtil.ColorRGBA255(0, 255, 255, 84);
        private readonly Color Glow2ColorRegular = UIUtil.ColorRGBA255(0, 200, 255, 140);
        private readonly Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);

        /// <summary>
        /// The crafted palette is orange, with lower glow alpha than the regular one.
        /// </summary>
        private readonly Color Glow1ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 58);
        private readonly Color Glow2ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 98);
        private readonly Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 0, 255);

		public static WeaponItemPlate Create()
		{
			return Create<WeaponItemPlate>("GUI/Menu/Prefabs/Store/WeaponItemPlate");
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();
			InventoryData inventory = Env.play.rules.gameState.Inventory;
			string itemId = Item.Get_item_id();
			bool equipped = inventory.IsItemEquipped(itemId);
			Equipped.SetActive(equipped);
			bool owned = inventory.HasItem(itemId);
			// The owned marker is hidden for an equipped item, so at most one of the two is shown.
			Owned.SetActive(!equipped && owned);
			// Only items that are not owned can show the lock, which depends on
			// IsPurchaisingLocked at _level.
			bool locked = !owned && Env.play.rules.IsPurchaisingLocked(Item, _level);
			Locked.SetActive(locked);
			// Any item with a craft recipe gets the crafted palette, whether or not it is owned.
			var crafted = Item.craftRecipe != null;
			Glow1.color = crafted ? Glow1ColorCrafted : Glow1ColorRegular;
            Glow2.color = crafted ? Glow2ColorCrafted : Glow2ColorRegular;
            BorderButton.defaultColor = crafted ? BorderButtonColorCrafted : BorderButtonColorRegular;
		}
	}
}
