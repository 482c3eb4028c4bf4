/*
 * Modal dialog with a message and two buttons, each running its callback and then closing the
 * dialog.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{	
	public class UpgradeCompletedDialog : ModalDialogContent
	{		
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedDialog";
		
		public LabelLocalization Message;
		
		[HideInInspector]
		public System.Action OnUpgrade;
		
		[HideInInspector]
		public System.Action OnContinue;
		
		public static UpgradeCompletedDialog Create(string message, System.Action onUpgrade, System.Action onContinue)
		{
			// The message and callbacks are set before Init runs; the cast yields null if the
			// prefab's content has another type.
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedDialog;
			result.Message.nonLocalizedText = message;
			result.OnUpgrade = onUpgrade;
			result.OnContinue = onContinue;
			result.Init();
			return result;
		}
		
		public void OnUpgradeTapped()
		{
			LangUtils.InvokeEvent(OnUpgrade);
			Destroy();
		}
		
		public void OnContinueTapped()
		{
			LangUtils.InvokeEvent(OnContinue);
			Destroy();
		}
	}
}
