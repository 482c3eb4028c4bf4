/*
 * Applies tutorial step changes. SetStep stores the step in the rules, runs that step's local
 * effects at once, then sends the step to the server. It runs the post-step effects in the
 * response callback. Pre-step effects grant a weapon, a weapon upgrade or a base upgrade and
 * report the item source to analytics. Post-step effects for the two cheat steps restart the
 * tutorial, then restart Env once the netflow queue is flushed.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.ContractKiller3.Game.Server;

    public static class PlayTutorial
    {
        public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep)
        {
            rules.SetTutorialStep(tutorialStep);

            SetPreStepLocal(tutorialStep);

            // Post-step effects wait for the server reply, so the cheat restart happens only after
            // the command is answered.
            Env.cgs.SendCmd_setTutorialStep(new Cmd_setTutorialStep.Request.Parameters() { step = tutorialStep },
                (s) => { SetPostStepLocal(tutorialStep); });
        }

        public static void SetPreStepLocal(TutorialData.Step tutorialStep)
        {

            // Steps not listed here have no pre-step effect.
            switch (tutorialStep)
            {
                case TutorialData.Step.After_Mission_001_WithAssault:
                    After_Mission_001_WithAssault();
                    break;
                case TutorialData.Step.After_Mission_003_WithUpgrade:
                    After_Mission_003_WithUpgrade();
                    break;
                case TutorialData.Step.BaseWithUpgrade:
                    BaseWithUpgrade();
                    break;
            }
        }

        public static void SetPostStepLocal(TutorialData.Step tutorialStep)
        {
            switch (tutorialStep)
            {
                case TutorialData.Step.Cheat_BeforePVP:
                case TutorialData.Step.Cheat_All:
                    Cheat();
                    break;
            }
        }

        private static void After_Mission_001_WithAssault()
        {
            AddWeapon(WeaponType.Assault);
            // The analytics item is the first StoreItemRef whose item_id equals the tutorial
            // assault weapon id; Find returns null if none matches.
            Env.gameAnalytics.ECO__ITEM_SOURCE(Env.play.rules.reference.GetAll<StoreItemRef>().Find(item => item.item_id == PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference)));
        }

        private static void After_Mission_003_WithUpgrade()
        {
            AddWeaponUpgrade(PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.reference));
            Env.gameAnalytics.ECO__ITEM_SOURCE(Env.play.rules.reference.GetAll<StoreItemRef>().Find(item => item.item_id == PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.rules.reference).id));
        }

        private static void BaseWithUpgrade()
        {
            AddBaseUpgrade(PlayRulesTutorial.GetBaseUpgradeRef(Env.play.reference));
            Env.gameAnalytics.ECO__ITEM_SOURCE(Env.play.rules.reference.GetAll<StoreItemRef>().Find(item => item.item_id == PlayRulesTutorial.GetBaseUpgradeRef(Env.play.rules.reference).id));
        }

        private static void Cheat()
        {
            Env.tutorial.Restart();
            // Env restarts only after the operations queue is flushed, and after the tutorial has
            // already been restarted.
            Env.netflow.FlushOperationsQueue(()=> Env.Restart());
        }

        private static void ClearWeapons()
        {
            Env.player.ClearWeapons();
        }

        private static void AddWeapon(WeaponType weaponType)
        {
            // Adds whichever weapon the rules list as equipped for this type.
            Env.player.AddWeapon(Env.play.reference, Env.play.rules.GetEquippedWeaponByType(weaponType));
        }

        private static void AddWeaponUpgrade(WeaponUpgradeRef upgradeRef)
        {
            // The upgrade is granted by sending a message to its listeners rather than by changing
            // the inventory here.
            GameMessenger.Get<MessageWeaponUpgradeBought>().Send(upgradeRef);
        }

        private static void AddBaseUpgrade(BaseUpgradeRef upgradeRef)
        {

        }

        private static void AddAllEquipedWeapons()
        {
            // Adds each equipped weapon id from the inventory, looked up as a WeaponRef in the
            // play reference.
            foreach (string weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
            {
                Env.player.AddWeapon(Env.play.reference, Env.play.reference.Get<WeaponRef>(weaponId));
            }
        }
    }
}
