/*
 * Online mail service. GetMail fetches pages through the Telbeto client, and messages are marked
 * read either through Telbeto or through a CGS command. requestInProgress holds off new fetches
 * while one is outstanding. Each mark that succeeds raises OnUnreadMailCountChanged after the
 * caller's callback. MailOffline overrides the virtual members.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	public class Mail : Service
	{
		public event Action OnUnreadMailCountChanged;

		protected bool requestInProgress;

		public virtual bool IsReadyToGetMail()
		{
			// GetMail does not check this itself, so a caller that skips the check can start
			// overlapping requests.
			return !requestInProgress && Env.telbeto != null && Env.telbeto.IsConnectionEstablished();
		}

		public virtual void GetMail(Action<GetMailResponse> onSuccess, Action onFail, int page, bool readIncluded, List<string> tags = null)
		{
			requestInProgress = true;
			zenmetor.Telbeto.Telbeto.Instance.GetMail(page, readIncluded, tags, message =>
			{
				// Cleared on both success and failure so the next fetch is allowed.
				requestInProgress = false;
				if (message.succeeded)
				{
					LangUtils.InvokeEvent(onSuccess, message.response);
				}
				else
				{
					LangUtils.InvokeEvent(onFail);
				}
			}, Env.netflow.GetOperationTimeout(OperationCode.TelbeToMail));
		}

		public virtual void MarkAsReadTelbeTo(string mailId, Action onMarked)
		{
			zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead(mailId, message =>
			{
				if (message.succeeded)
				{
					LangUtils.InvokeEvent(onMarked);
					RaiseUnreadMailCountChanged();
				}
			}, Env.netflow.GetOperationTimeout(OperationCode.TelbeToMail));
		}

		public void MarkMailAsReadCGS(List<string> mailIds)
		{
			MarkMailAsReadCGS(mailIds, null);
		}

		public void MarkMailAsReadCGS(string mailId, Action onMarked)
		{
			MarkMailAsReadCGS(new List<string> { mailId }, onMarked);
		}

		protected virtual void MarkMailAsReadCGS(List<string> mailIds, Action onMarked)
		{
			// An empty id list calls onMarked at once, with no server command and no count-change
			// event.
			if (mailIds.Count == 0)
			{
				LangUtils.InvokeEvent(onMarked);
				return;
			}
			var args = new Cmd_markMailMessagesAsRead.Request.Parameters { idContainer = new Cmd_markMailMessagesAsRead.MailIdsContainer { ids = mailIds } };
			Env.cgs.SendCmd_markMailMessagesAsRead(args, response =>
			{
				// Runs for any response, without checking its contents.
				LangUtils.InvokeEvent(onMarked);
				RaiseUnreadMailCountChanged();
			});
		}

		public virtual void Reset()
		{
			// Lets IsReadyToGetMail pass again if a fetch callback never arrived.
			requestInProgress = false;
		}

		protected void RaiseUnreadMailCountChanged()
		{
			LangUtils.InvokeEvent(OnUnreadMailCountChanged);
		}
	}
}
