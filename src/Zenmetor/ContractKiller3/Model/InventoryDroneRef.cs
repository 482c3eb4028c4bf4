/*
 * Inventory drone entry carrying a store prefab and settable power and star values.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class InventoryDroneRef : EntityRef, IAlwaysAddableRef, ICountableRef, IPowerRef, IStarsRef
	{
		public string prefab_store;

		public int power
		{
			get;
			set;
		}

		public float stars
		{
			get;
			set;
		}
	}
}
