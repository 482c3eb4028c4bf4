/*
 * Store plate for a coming-soon item: Create loads its prefab, and Init fills the base plate, then
 * the icon, from the same item reference.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ComingSoonItemPlate : BaseItemPlate
	{
		public StoreItemIcon Icon;

		public static ComingSoonItemPlate Create()
		{
			return Create<ComingSoonItemPlate>("GUI/Menu/Prefabs/Store/ComingSoonItemPlate");
		}

		public override void Init(StoreItemRef itemRef, int level)
		{
			base.Init(itemRef, level);
			Icon.Init(itemRef);
		}
	}

}
