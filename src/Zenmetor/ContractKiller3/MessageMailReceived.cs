/*
 * Delivers received MailMessage items to OnMailReceived subscribers; every subscriber gets the
 * same IEnumerable reference, so a lazily evaluated sequence is enumerated again by each
 * subscriber that iterates it.
 */
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	public class MessageMailReceived : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceived(IEnumerable<MailMessage> messages);
		}
		
		public void Send(IEnumerable<MailMessage> messages)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMailReceived(messages));
		}
	}
}
