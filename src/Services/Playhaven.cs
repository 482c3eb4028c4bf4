/*
 * Service that holds one deferred action for the next NextPlayhavenOnGUI call. Its other calls
 * have empty bodies, and GetBadgeNumber returns an empty string.
 */
using System;

namespace Services
{
	public class Playhaven : Service
	{
		private Action _nextOnGUI;

		public void SetNextPlayhavenOnGUI(Action action)
		{
			_nextOnGUI = action;
		}

		public void NextPlayhavenOnGUI()
		{
			Action action = _nextOnGUI;
			// Clearing first makes the action run once, and lets the action store a new one for
			// the next call.
			_nextOnGUI = null;
			action.InvokeEvent();
		}

		public void SendVgpResolutionRequest(PlayHaven.PurchaseResolution resolution)
		{
		}

		public void InitPushNotifications()
		{
		}

		public string GetBadgeNumber()
		{
			return string.Empty;
		}

		public void GameLaunch() { }
		public void StoreLaunch() { }
		public void StoreClose() { }
		public void BankLaunch() { }
		public void BankClose() { }
		public void MoreGames() { }
		public void TutorialEnd() { }
		public void InsufficientFundsHC() { }
		public void MissionSuccess(string missionId, int attempt) { }
		public void MissionFailure(string missionId, int attempt) { }
	}
}
