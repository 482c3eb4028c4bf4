/*
 * Holds the player's settings, most as plain fields; the NotificationsEnabled setter also passes
 * its value to the notification wrapper singleton.
 */
using System;
using Zenmetor.Plugins.AStats;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class GameSettingsData
	{
		public bool MusicEnabled;
		public bool SoundsEnabled;
		public int SensivityLevel;
		private bool _notification;
		/// <summary>
		/// Stays false until the first NotificationsEnabled assignment, which only initializes the
		/// wrapper; later assignments take the branch that also logs an analytics event.
		/// </summary>
		private bool _notificationInitialized;
		public bool BraggingEnabled;

		public GameSettingsData()
		{
		}

		public bool NotificationsEnabled
		{
			get
			{
				return _notification;
			}
			set
			{
				_notification = value;
				if (_notificationInitialized)
				{
					// Only a real change updates the wrapper and sends the NOTIFICATIONS event, so
					// setting the same value again sends nothing.
					if (ANM_Wrapper.Instance.Enable != _notification)
					{
						ANM_Wrapper.Instance.Enable = _notification;
						ADebug.Log("DDD: Notification set to " + ANM_Wrapper.Instance.Enable);
						KontagentEvent kontagentEvent = new KontagentEvent();
						kontagentEvent.St1("Notifications_Set_To");
						kontagentEvent.St2(ANM_Wrapper.Instance.Enable.ToString());

						Zenmetor.Plugins.AStats.Kontagent.LogEvent("NOTIFICATIONS", kontagentEvent);
					}
				}
				else
				{
					if (ANM_Wrapper.Instance != null)
					{
						ANM_Wrapper.Instance.Enable = _notification;
						ADebug.Log("DDD: GameSettingsData -> Initializing Notification to " + ANM_Wrapper.Instance.Enable);
					}
					else
					{
						ADebug.LogError("DDD: GameSettingsData.NotificationsEnabled -> Failed to set. ANM_Wrapper not initialized.");
					}

					// Set even when the wrapper was missing; from then on, every assignment takes
					// the comparing branch above.
					_notificationInitialized = true;
				}
			}
		}
	}
}
