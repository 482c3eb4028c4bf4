/*
 * Modal story dialog that pauses play while it is open. Init pushes a zero time scale and sends a
 * pause-started message. Destroy sends pause-finished and pops that scale, so each shown dialog
 * must be closed through Destroy exactly once to keep the time-scale stack balanced. Closing goes
 * through OnContinue, called directly or when Update sees the global continue flag.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class StoryDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/StoryDialog";

		public static StoryDialog Create(StoryDialogRef dialogRef)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
			dialog.Init(dialogRef);
			return dialog;
		}

		/// <summary>
		/// Init passes title and text through the string lookup, so callers pass localization ids
		/// here.
		/// </summary>
		public static StoryDialog Create(string title, string text)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
			dialog.Init(title, text);
			return dialog;
		}

		public LabelLocalization Title;
		public LabelLocalization Text;

		private System.Action _onClose;
		public void SetOnCloseAction(System.Action onClose)
		{
			_onClose = onClose;
		}

		private void Init(StoryDialogRef dialogRef)
		{
			Init(Localization.Strings.GetString(dialogRef.lid_title), Localization.Strings.GetString(dialogRef.lid_text));
		}

		private void Init(string title, string text)
		{
			base.Init();

			Title.nonLocalizedText = Localization.Strings.GetString(title);
			Text.nonLocalizedText = Localization.Strings.GetString(text);

			Env.playTime.PushTimeScale(0);
			GameMessenger.Get<MessagePauseStarted>().Send();
		}

		void Update()
		{
			// The flag is cleared after handling, so one request is consumed by the first dialog
			// whose Update sees it.
			if(Env.isContinue)
			{
				OnContinue();
				Env.isContinue = false;
			}
		}

		public void OnContinue()
		{
			// The close callback runs before Destroy, while play is still paused; Destroy then
			// drops the reference.
			LangUtils.InvokeEvent(_onClose);
			Destroy();
		}

		public override void Destroy()
		{
			GameMessenger.Get<MessagePauseFinished>().Send();
			Env.playTime.PopTimeScale();
			_onClose = null;
			base.Destroy();
		}
	}
}
