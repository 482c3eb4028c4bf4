/*
 * Upgrades to 2.0.0 by giving the player the initial drone parts, then dropping every weapon
 * upgrade and base upgrade id that the reference no longer defines.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_2_0_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            GameStateFactory.AssignInitialDroneParts(gameState, reference);
            RemoveDeprecatedWeaponUpgrades(gameState, reference);
            RemoveDeprecatedBaseUpgrades(gameState, reference);
            return gameState;
        }


        private static void RemoveDeprecatedWeaponUpgrades(GameState gameState, IReference reference)
        {
            // The list is copied first because GetWeaponUpgrades returns the same list that
            // RemoveWeaponUpgrade edits. Removing items while iterating that original list would
            // throw.
            System.Collections.Generic.List<string> currentUpgrades = new System.Collections.Generic.List<string>(gameState.Inventory.GetWeaponUpgrades());
            System.Collections.Generic.List<string> actualUpgrades = reference.GetAllIds<WeaponUpgradeRef>();

            foreach(string upgradeId in currentUpgrades)
            {
                // Each pass removes one occurrence, so if the same stale id appears several times
                // in the copy, every occurrence is removed.
                if(!actualUpgrades.Contains(upgradeId))
                {
                    gameState.Inventory.RemoveWeaponUpgrade(upgradeId);
                }
            }
        }

        private static void RemoveDeprecatedBaseUpgrades(GameState gameState, IReference reference)
        {
            // Same copy-then-remove pattern, applied to base upgrades and checked against the
            // BaseUpgradeRef ids.
            System.Collections.Generic.List<string> currentUpgrades = new System.Collections.Generic.List<string>(gameState.Inventory.GetBaseUpgrades());
            System.Collections.Generic.List<string> actualUpgrades = reference.GetAllIds<BaseUpgradeRef>();

            foreach(string upgradeId in currentUpgrades)
            {
                if(!actualUpgrades.Contains(upgradeId))
                {
                    gameState.Inventory.RemoveBaseUpgrade(upgradeId);
                }
            }
        }
    }
}
