/*
 * Scene switching by fixed scene names: boot and menu load directly through Application.LoadLevel,
 * while the game level goes through a loading screen first.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class LevelLoader
    {
        public const string BOOT_LEVEL = "Boot";
        public const string MENU_LEVEL = "Menu";
        public const string GAME_LEVEL = "GameScene";

        public static void LoadBoot()
        {
            Application.LoadLevel(BOOT_LEVEL);
        }

        public static void LoadMenu()
        {
            Application.LoadLevel(MENU_LEVEL);
        }

        public static void Load()
        {
            // Recording the load start and creating the level run only inside the loading screen's
            // callback, in that order.
            new LoadingScreenStrategyGame().Show(() =>
            {
                PrototypeGame.RecordLevelLoadStart();
                Level.Create();
            });
        }
    }
}
