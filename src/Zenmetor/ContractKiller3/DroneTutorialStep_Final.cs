/*
 * Final drone tutorial step, complete as soon as it starts. It unequips the equipped drone,
 * removes one copy of it, and gives back the ingredients of the craft recipe of the store item
 * whose item id matches that drone.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_Final : TutorialStep
    {
        public DroneTutorialStep_Final() : base()
        {
        }

        protected override void OnStart()
        {
            RestoreDroneCraftItems();
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return true;
        }

        private void RestoreDroneCraftItems()
        {
            string droneId = RemoveAndUnequipDrone();
            GiveIngredientsForDrone(droneId);
        }

        private string RemoveAndUnequipDrone()
        {
            InventoryData inventory = Env.play.rules.gameState.Inventory;
            // The id is read before unequipping, so the removal and the refund both target the
            // drone that was equipped.
            string droneId = inventory.GetEquippedDroneId();
            inventory.UnequipDrone();
            inventory.RemoveCountableItem(droneId, 1);
            return droneId;
        }

        private void GiveIngredientsForDrone(string droneId)
        {
            StoreItemRef itemRef = Env.play.reference.GetAll<StoreItemRef>().Find(delegate(StoreItemRef r)
            {
                return r.Get_item_id() == droneId;
            });
            // Each ingredient is added in its full recipe amount; a recipe of 3 of one part and 1
            // of another adds 3 and 1.
            foreach (CraftRecipeRef.Ingredient ingredient in itemRef.craftRecipe.ingredients)
            {
                Env.play.rules.gameState.Inventory.AddCountableItem(ingredient.craftPartId, ingredient.amount);
            }
        }
    }
}
