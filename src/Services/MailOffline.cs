/*
 * In-memory mail service that answers at once from a static message list shared by every instance.
 * TestReceiveMessage appends a test message and raises the unread-count event on the started
 * instance, if there is one. Both mark paths end in the list-based MarkMailAsReadCGS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;

namespace Services
{
	public class MailOffline : Mail
	{
		private static readonly List<MailMessage> messages = new List<MailMessage>();
		/// <summary>
		/// Set by StartUp and cleared by ShutDown; the message list outlives both.
		/// </summary>
		private static MailOffline instance;

		public static void TestReceiveMessage()
		{
			messages.Add(new MailMessage { id = Guid.NewGuid().ToString(), subject = "Test", body = "{}", createDate = DateTime.UtcNow });
			if (instance != null)
			{
				instance.RaiseUnreadMailCountChanged();
			}
		}

		public override void StartUp()
		{
			base.StartUp();
			instance = this;
		}

		public override void ShutDown()
		{
			instance = null;
			base.ShutDown();
		}

		public override bool IsReadyToGetMail()
		{
			return true;
		}

		public override void GetMail(Action<GetMailResponse> onSuccess, Action onFail, int page, bool readIncluded, List<string> tags = null)
		{
			// Tags are matched against subjects: with tags ["Test"] and readIncluded false, only
			// unread messages with the subject "Test" come back.
			var found = messages.Where(m => (readIncluded || !m.isRead) && (tags == null || tags.Contains(m.subject))).ToList();
			LangUtils.InvokeEvent(onSuccess, new GetMailResponse { messages = found });
		}

		public override void MarkAsReadTelbeTo(string mailId, Action onMarked)
		{
			MarkMailAsReadCGS(new List<string> { mailId }, onMarked);
		}

		protected override void MarkMailAsReadCGS(List<string> mailIds, Action onMarked)
		{
			bool changed = false;
			foreach (MailMessage message in messages.Where(m => mailIds.Contains(m.id) && !m.isRead))
			{
				message.isRead = true;
				changed = true;
			}
			LangUtils.InvokeEvent(onMarked);
			// onMarked always runs, but the event fires only if some message went from unread to
			// read.
			if (changed)
			{
				RaiseUnreadMailCountChanged();
			}
		}
	}
}
