using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CraftableItemPlate : StoreItemPlate
	{
		public GameObject CanBeCraftedNowBadge;
		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;

		readonly Color PartsBackColorGrey = UIUtil.ColorRGBA255(92, 98, 96, 255);
		readonly Color PartsBackColorOrange = UIUtil.ColorRGBA255(111, 89, 0, 255);

		public UISprite PartsBack;

		public static CraftableItemPlate Create()
		{
			return Create<CraftableItemPlate>("GUI/Menu/Prefabs/Store/CraftableItemPlate"); 
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();

			InventoryData inventory = Env.play.rules.gameState.Inventory;
			string itemId = Item.Get_item_id();

			bool isCraftable = Env.play.rules.IsEnoughIngredients(Item.craftRecipe);

			// The craftable badge and the parts panel are mutually exclusive.
			CanBeCraftedNowBadge.SetActive(isCraftable);
			CraftParts.SetActive(!isCraftable);

			//Count of available ingredients. in the recipe (in case of weapons first 2 count values can be larger than granted,unless weapon is upgraded)
			int availableIngredientsCount = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
			//Count of all ingredients. in the recipe (in case of weapons first 2 count values can be larger than granted,unless weapon is upgraded)
			int sumIngredientsCount = Env.play.GetSumIngedientsCount(Item.craftRecipe);

			// Clamped so the label never shows more available than total; for example, 5 of 3
			// becomes "3 / 3".
			availableIngredientsCount = Mathf.Min(availableIngredientsCount, sumIngredientsCount); 

			CraftPartsLabel.nonLocalizedText = Strings.GetStringFormat("LID_CRAFT_PARTS_COUNT", availableIngredientsCount, sumIngredientsCount);

			// This reflects the SetActive just above, so it runs only when not craftable. The
			// redirect text and action are discarded; only the returned flag picks orange or grey.
			if(CraftParts.activeSelf)
			{
				string text = "";
				System.Action onClick = null;
				PartsBack.color = StoreScreenContentWeapon.GetRedirectInfo(Item, out text, out onClick) ? PartsBackColorOrange : PartsBackColorGrey;
			}

		}
	}

}
