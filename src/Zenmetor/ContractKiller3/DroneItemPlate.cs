/*
 * Store plate for a drone. It shows whether the drone is equipped and how many are owned, and
 * marks the item when it can be crafted now. It plays the matching drone's idle sound, starting
 * and stopping it with selection and disposing of it on destroy.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{

	public class DroneItemPlate : StoreItemPlate
	{
		public UnityEngine.GameObject Equipped;

		public LabelLocalization CountLabel;

		private ISoundEffectInstance _idleSound;

		public static DroneItemPlate Create()
		{
			return Create<DroneItemPlate>("GUI/Menu/Prefabs/Store/DroneItemPlate"); 
		}
			
		public override void Init(StoreItemRef itemRef, int level)
		{
			base.Init(itemRef, level);
			// The mark reflects the craft check made at Init; later content refreshes do not
			// update it.
			var canBeCraftedNow = Env.play.rules.CanBeCraftedNow(itemRef);
			Env.play.ToggleItemMark(itemRef, canBeCraftedNow);
		}

		public override void Selected(bool isSelected)
		{
			if(isSelected)
			{
				_idleSound.Play();
			}
			else
			{
				_idleSound.Stop();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_idleSound.Dispose();
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();

			InventoryData inventory = Env.play.rules.gameState.Inventory;
			var itemId = Item.Get_item_id();
			var equipped = inventory.IsItemEquipped(itemId);
			Equipped.SetActive(equipped);
			var craftable = Env.play.rules.IsEnoughIngredients(Item.craftRecipe);
			CountLabel.nonLocalizedText = "x" + Env.play.rules.GetAmount(itemId);
				
			// The drone reference is found by matching its drone_link to the store item's item_id.
			var drone = Env.play.reference.GetAll<DroneRef>().Find((dr) => { return dr.drone_link == Item.item_id; });

			// The sound instance is created and started only on the first refresh; later refreshes
			// reuse it.
			if(_idleSound == null)
			{
				_idleSound = SoundManager.SoundManager.Instance.GetEffectInstance(drone.idle_sound_id);
				_idleSound.Play();
			}
		}
	}

}
