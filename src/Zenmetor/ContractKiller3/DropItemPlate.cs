/*
 * Fills one drop plate with an item's icon, star rating, localized name and an info line. Items
 * that have a related weapon get a smaller icon.
 */
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DropItemPlate: UIElement
	{
		public StoreItemIcon Icon;		
		public LabelLocalization NameLabel;
		public LabelLocalization InfoLabel;
	    public ItemStarsPlate Stars;

        public override bool IsCached()
		{
			return false;
		}
		
		public static DropItemPlate Create()
		{
			return Create<DropItemPlate>( "GUI/Common/Prefabs/DropItemPlate" );
		}

		public void Init( StoreItemRef item , bool showCount)
		{
			Icon.Init( item );
            Stars.SetCount(item);
            NameLabel.nonLocalizedText = Strings.GetString(item.Get_lid());

		    var part = item.item as CraftPartRef;
		    // The weapon-part caption takes precedence over the amount, so a weapon part never
		    // shows "X n", even when showCount is true.
		    if (part != null && part.IsWeaponPart())
		    {
                InfoLabel.nonLocalizedText = Strings.GetString("LID_WEAPON_PART");
		    }
            else if (showCount)
		    {
                InfoLabel.nonLocalizedText = "X " + item.Get_amount();
            }
            else
		    {
                InfoLabel.nonLocalizedText = string.Empty;
            }
		    // The icon is scaled to 0.8 when a related weapon exists for the item, and to 1
		    // otherwise.
		    var scale = (Env.play.GetRelatedWeapon(item) != null) ? 0.8f : 1f;
            Icon.transform.SetLocalScale(scale, scale, scale);
		}
	}
}
