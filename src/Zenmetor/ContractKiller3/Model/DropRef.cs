/*
 * Drop table entry with group, subgroup, store item id, weight and enabled flag, each also
 * readable through a Get_ method backed by GetOverrideOrDefault. Refresh resolves the store item
 * id to a StoreItemRef for the storeItem property.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class DropRef : EntityRef, IOverridableRef
	{
		public string						dropGroup;
		public string						dropSubGroup;
		public string						storeItemId;
		public float						weight;
		public bool							enabled;
		public StoreItemRef					storeItem { get; private set; }
		private const string				EMPTY_DROP_STRING = "None";

		public string Get_dropGroup()
		{
			return GetOverrideOrDefault("dropGroup", dropGroup);
		}

		public string Get_dropSubGroup()
		{
			return GetOverrideOrDefault("dropSubGroup", dropSubGroup);
		}

		public string Get_storeItemId()
		{
			return GetOverrideOrDefault("storeItemId", storeItemId);
		}

		public float Get_weight()
		{
			return GetOverrideOrDefault("weight", weight);
		}

		public bool Get_enabled()
		{
			return GetOverrideOrDefault("enabled", enabled);
		}

		/// <summary>
		/// storeItem stays null until this runs, and it must be re-run to follow a changed store
		/// item id.
		/// </summary>
		public void Refresh()
		{
			string storeItem = Get_storeItemId();
			// The empty-drop check ignores case, so "NONE" and "none" both give a null storeItem.
			if (string.IsNullOrEmpty(storeItem) || storeItem.ToLower() == EMPTY_DROP_STRING.ToLower())
			{
				this.storeItem = null;
				return;
			}
			this.storeItem = reference.Get<StoreItemRef>(storeItem);
		}
	}
}
