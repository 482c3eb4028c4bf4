/*
 * Error panel for a failed pack download. It shows a localized message and records a retry press
 * as a flag that DLCDownloadManager polls each frame. Init clears the flag.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadErrorPlate : MonoBehaviour
	{
		public LabelLocalization errorLabel;

		private bool _retryPressed = false;

		public bool RetryPressed { get { return _retryPressed; } }

		public void Init()
		{
			_retryPressed = false;
		}

		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void SetErrorLabel(string message_id)
		{
			if (errorLabel != null)
				errorLabel.nonLocalizedText = Strings.GetString(message_id);
		}

		public void OnRetryPressed()
		{
			_retryPressed = true;
		}
	}
}
