/*
 * Shows one crafting ingredient: its icon, plus either the count the player owns in white or the
 * count a recipe needs. A needed count is green when the owned count covers it and red otherwise.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CraftPartPlate : UIElement 
	{
		private const string CountColorRed = "fe0303";
		private const string CountColorGreen = "02fe5e";

		public Transform Icon;

		public LabelLocalization CountLabel;

		private CraftPartRef _part;

		public static CraftPartPlate Create()
		{
			return Create<CraftPartPlate>("GUI/Menu/Prefabs/Store/CraftPartPlate");
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init(CraftPartRef part)
		{
			Init(part, 0, false);
		}

		public void Init(CraftPartRef part, int needed, bool showNeeded = true)
		{
			_part = part;

			// Clearing old children first keeps a plate that is initialized again from stacking
			// icons.
			Icon.DestroyChilds();
			GameObject partItem = Utils.LoadAndInstantiate(part.icon_path);
			Utils.PlaceUnder(partItem, Icon);

			int purchasedAmount = Env.play.rules.gameState.Inventory.GetCountableItemCount(part.id);

			if (showNeeded)
			{
				CountLabel.nonLocalizedText = needed.ToString();
				// Owning 3 with 5 needed shows "5" in red; owning 5 or more shows it in green.
				CountLabel.label.color = (purchasedAmount >= needed) ? UIUtil.ToNGUIColor(CountColorGreen) : UIUtil.ToNGUIColor(CountColorRed);//color
			}
			else //Visualize how many resources you have
			{
				CountLabel.nonLocalizedText = purchasedAmount.ToString();
				CountLabel.label.color =  Color.white;//color
			}
		}
	}
}
