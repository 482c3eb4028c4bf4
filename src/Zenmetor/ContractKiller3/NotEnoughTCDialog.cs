/*
 * Shows a modal telling the player they lack a currency, in one of three prefab variants.
 * GetResorcePath picks the variant: the tutorial layout, the layout used after searching for an
 * opponent, or the default. OnGoToPVPPressed closes the dialog and switches to the PVP landing
 * screen.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class NotEnoughTCDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NotEnoughTCDialog";
		private const string RESOURCE_PATH_AFTER_FIND = "GUI/Common/Prefabs/NotEnoughTCDialogAfterFind";
		private const string RESOURCE_PATH_IN_TUTORIAL = "GUI/Common/Prefabs/NotEnoughTCDialogInTutorial";
		
		//==================================================================================================================
		public static NotEnoughTCDialog Create(bool findingOpponent)
        {            
            var dialog= ModalDialog.CreateFrom(GetResorcePath(findingOpponent)) as NotEnoughTCDialog;
            dialog.Init();
            return dialog;
        }
		
		public void OnGoToPVPPressed()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
		}

		// --------------------------------------------------------------------------------
		private static string GetResorcePath(bool findingOpponent)
		{
            // The tutorial flag is checked first, so the tutorial variant wins even when
            // findingOpponent is true.
            if (TutorialProps.BlockThirdCurrency)
				return RESOURCE_PATH_IN_TUTORIAL;
			else if (findingOpponent)
				return RESOURCE_PATH_AFTER_FIND;
			else
				return RESOURCE_PATH;
		}		
	}
}
