/*
 * Shows a dialog for a received craft part. Create uses the weapon layout when the part is linked
 * to a player weapon store item, and the common layout otherwise. Each layout sets its texts and a
 * go-to action that opens the store screen in craft or drones mode. The go-to button appears only
 * when requested and while no tutorial is in progress. Claim destroys the dialog and then runs the
 * close callback. Go-to destroys it, runs the go-to action, then the close callback.
 */
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CraftPartRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/CraftPartRewardDialog";

        public LabelLocalization Title;
        public LabelLocalization Text;
        public LabelLocalization Text2;
        public StoreItemIcon Icon;
        public Transform CraftProgressOffset;
        public GameObject GoToButton;
        public LabelLocalization GoToButtonLabel;

        private System.Action _onClose;
        private System.Action _onGoTo;

        public static CraftPartRewardDialog Create(Model.StoreItemRef item, bool goToCraftButton, System.Action onClose)
        {
            CraftPartRewardDialog dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as CraftPartRewardDialog;

            // The item must hold a CraftPartRef. The first linked store item whose item is a
            // PlayerWeaponRef selects the weapon layout.
            var part = item.item as Model.CraftPartRef;
            var weaponSI = part.linkedStoreItems.Find(i => i.item is Model.PlayerWeaponRef);

            if (weaponSI != null)
            {
                dlg.InitAsWeaponPart(weaponSI, part, item.amount);
            }
             else
            {
                weaponSI = part.linkedStoreItems.FirstOrDefault();
                dlg.InitAsCommonPart(part, item);
            }

            bool tutorialState = Env.play.rules.gameState.TutorialData.InProgress();

            // In both layouts the icon shows the received part itself.
            dlg.Icon.Init(item);
            dlg._onClose = onClose;
            dlg.GoToButton.SetActive(goToCraftButton && !tutorialState);
            dlg.Init();

            return dlg;
        }

        public void InitAsWeaponPart(Model.StoreItemRef weaponStoreItem, Model.CraftPartRef part, int amount)
        {
            Title.nonLocalizedText = Strings.GetString((weaponStoreItem.item as Model.PlayerWeaponRef).lid);
            // The amount is the part count carried by the reward item.
            Text.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_PART_RECEIVED", amount);

            // A progress plate is shown only while the weapon can still be crafted; otherwise the
            // second text says it is already crafted.
            bool canBeCrafted = Env.play.rules.CanBeCrafted(weaponStoreItem);
            if (canBeCrafted)
            {
                var plate = CraftProgressPlate.Create(CraftProgressOffset);
                plate.Init(weaponStoreItem, amount);
            }
                else
            {
                Text2.nonLocalizedText = Strings.GetString("LID_ALREADY_CRAFTED");
            }

            GoToButtonLabel.nonLocalizedText = Strings.GetString("LID_GO_TO_WEAPON_CRAFT");
            _onGoTo = () => { 
                // Switches screens when a screen manager exists, and otherwise starts one at the
                // store screen. Both paths open the store in craft mode.
                if (ScreensManager.Exists())
                {
                    ScreensManager.Instance.SwitchTo<StoreScreen>(s => (s as StoreScreen).InitAsCraft()); 
                }
                else
                {
                    ScreensManager.StartFrom<StoreScreen>(s => (s as StoreScreen).InitAsCraft());
                }
            };
        }

        public void InitAsCommonPart(Model.CraftPartRef part, Model.StoreItemRef storeItem)
        {
            // Common parts show the received amount and the part's name from the store item.
            Text.nonLocalizedText = Strings.GetStringFormat("LID_PART_RECEIVED", storeItem.Get_amount());
            Text2.nonLocalizedText = Strings.GetString(storeItem.Get_lid());

            GoToButtonLabel.nonLocalizedText = Strings.GetString("LID_GO_TO_CRAFT");
            _onGoTo = () => { 
                if (ScreensManager.Exists())
                {
                    ScreensManager.Instance.SwitchTo<StoreScreen>(s => (s as StoreScreen).InitAsDrones()); 
                }
                else
                {
                    ScreensManager.StartFrom<StoreScreen>(s => (s as StoreScreen).InitAsDrones());
                }
            };
        }

        public void OnClaimTapped()
        {
            Destroy();
            _onClose.InvokeEvent();
        }

        public void OnGoToTapped()
        {
            // Because the dialog is destroyed first, the go-to action and the close callback both
            // run after it is gone.
            Destroy();
            _onGoTo.InvokeEvent();
            _onClose.InvokeEvent();
        }
    }
}
