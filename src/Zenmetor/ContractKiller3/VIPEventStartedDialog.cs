/*
 * Creates the event-started dialog from its prefab and sets it up through VIPEventNewLevelDialog's
 * Init with the event and 0.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventStartedDialog : VIPEventNewLevelDialog
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventStartedDialog";
		
		public static VIPEventStartedDialog Create(VIPEventRef eventRef)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventStartedDialog;
			dialog.Init(eventRef);
			return dialog;
		}

		/// <summary>
		/// Hides the base Init with a one-argument version that always passes 0.
		/// </summary>
		protected new void Init(VIPEventRef eventRef)
		{
			base.Init(eventRef, 0);
		}
	}
}
