/*
 * Keeps at most one action-button part visible and sequences swaps between parts. Showing a part
 * while another is up hides the current one and queues the new one. Update then shows the queued
 * part once the hidden one's GameObject is inactive.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	using UnityEngine;

	public class UnitActionButtonController : MonoBehaviour
	{
		ActionButtonPlatePart _activePart;
		ActionButtonPlatePart _nextPart;


		void Update()
		{
			if (_activePart == null)
				return;

			// Waits until the hiding part has actually deactivated before promoting the queued
			// part.
			if (_activePart.gameObject.activeSelf == false)
			{
				_activePart = _nextPart;
				_nextPart = null;

				if (_activePart != null)
					ShowActivePart();
			}
		}


		public void ShowPart(ActionButtonPlatePart part)
		{
			// Repeated requests for the shown or queued part are ignored.
			if (_activePart == part || _nextPart == part)
				return;

			if (_activePart == null)
			{
				_activePart = part;
				ShowActivePart();
			}
			else
			{
				_nextPart = part;
				HideActivePart();
			}
		}


		public void HidePart(ActionButtonPlatePart part)
		{
			// Hides whichever part is active, regardless of the argument, and drops any queued
			// part.
			if (_activePart == null)
				return;

			_nextPart = null;
			HideActivePart();
		}


		void ShowActivePart()
		{
			_activePart.SetVisibility(true);
		}


		void HideActivePart()
		{
			_activePart.SetVisibility(false);
		}
	}
}
