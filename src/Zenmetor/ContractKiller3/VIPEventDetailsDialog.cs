/*
 * Modal VIP event details dialog with the scale animation turned off. It closes on OnContinue, or
 * when Update sees the global VIP text flag, which it then clears so one request closes it once.
 */
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventDetailsDialog";

		public static VIPEventDetailsDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventDetailsDialog;
			dialog.Init();
			return dialog;
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public void OnContinue()
		{
			Destroy();
		}

		void Update()
		{
			if(Env.isVIPText)
			{
				OnContinue();
				Env.isVIPText = false;
			}
		}
	}
}
