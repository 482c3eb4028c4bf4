/*
 * Upgrades to 1.1.0 by turning bragging on and removing from the inventory any armour that is worn
 * out according to its reference durability.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_1_1_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            gameState.gameSettingsData.BraggingEnabled = true;

            System.Collections.Generic.List<ArmorRef> armorRefs = reference.GetAll<ArmorRef>();
            foreach (ArmorRef armorRef in armorRefs)
            {
                ArmorData armor = gameState.Inventory.GetArmor(armorRef.id);
                // SufferedDamage is rounded to the nearest integer by adding 0.5 and truncating.
                // With durability 10, damage 9.5 becomes 10 and the armour is removed, while
                // damage 9.4 becomes 9 and the armour stays.
                if (armor != null && (int)(armor.SufferedDamage + 0.5f) >= armorRef.durability)
                {
                    // Убираем из инвентаря изношенную броню
                    gameState.Inventory.RemoveArmor(armor.Id);
                }
            }

            return gameState;
        }
    }
}
