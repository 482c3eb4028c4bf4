using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using zenmetor.Telbeto;
using Services;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using static Zenmetor.ContractKiller3.Message;

namespace Services
{
	public class MailReceivedEventArgs : EventArgs
	{
		public MailReceivedEventArgs(ReadOnlyCollection<MailMessage> messages)
		{
			Messages = messages;
		}
		
		public ReadOnlyCollection<MailMessage> Messages { private set; get; }
	}

	/// <summary>
	/// Fetches mail when the unread count changes or a Telbeto mail notification arrives, and
	/// passes the received messages to listeners.
	/// </summary>
	public class MailDispatcher : Service, MessageUnreadMailCountChanged.ISubscriber
	{
		public event EventHandler<MailReceivedEventArgs> MailReceived;
		public Action MailRecieveFailed;

		public MailDispatcher()
		{}
		
		public override void StartUp()
		{
			base.StartUp();
			GameMessenger.Get<MessageUnreadMailCountChanged>().Subscribe(this);
			zenmetor.Telbeto.Telbeto.Instance.AddMailMessageCallback(OnTelbetoMailMessage);
		}
		
		public override void ShutDown()
		{
			// Unsubscribes this service from every message type, not only the unread-count one.
			GameMessenger.UnsubscribeFromAll(this);
			zenmetor.Telbeto.Telbeto.Instance.RemoveMailMessageCallback(OnTelbetoMailMessage);
			
			base.ShutDown();
		}
		
		public void OnUnreadMailCountChanged()
		{
			Poll();
		}
		
		public void Poll()
		{
			// Get all mail messages, including reminders
			Env.mail.GetMail(OnMailReceived, MailRecieveFailed, 0, true);
		}
		
		public void MarkAllAsRead(List<MailMessage> messages)
		{
			foreach (MailMessage message in messages)
			{
				if (!message.isRead)
				{
					// Here value of MailMessage property - 'id' - is passed, NOT Database id
					Env.mail.MarkAsReadTelbeTo(message.id, null);
				}
			}
		}
		
		private void OnMailReceived(GetMailResponse response)
		{
			List<MailMessage> messages = response.messages;

			if (this.MailReceived != null)
			{
				// Listeners get a read-only view of the response list, not a copy.
				this.MailReceived(this, new MailReceivedEventArgs(messages.AsReadOnly()));
			}

			for (int i = 0; i < messages.Count; i++)
			{

				// Each Defense mail is registered once by id, so later polls of the same mail do
				// not report the loss again.
				if (messages[i].subject == "Defense" && !Analytics.Calculator.IsKontagentAlreadyRegisterMail(messages[i].id))
				{
					Analytics.Calculator.RegisterMail(messages[i].id);

					DefenseBody body = Zenmetor.JSON.JSONCodec.Decode<DefenseBody>(messages[i].body);

					if (!body.hadWin)
					{
						// The stolen vault amount is logged as a negative sink.
						Env.gameAnalytics.ECO__CURRENCY_SINK(-body.tcVaultStolen, CountableItem.Type.tc, Analytics.SINK_REASON.DEFENSE_FAILURE);
					}
				}
			}
		}
		
		private void OnTelbetoMailMessage(MailMessageNotification notif)
		{
			// Notifications are ignored unless menu screens exist, and no poll is made for them.
			if (ScreensManager.Exists())
			{
				Poll();
			}
		}
	}
}
