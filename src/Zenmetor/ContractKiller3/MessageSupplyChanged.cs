/*
 * Argument-free notification: Send has SendAll's callback invoke OnSupplyChanged on each
 * subscriber it receives, cast to ISubscriber.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageSupplyChanged: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnSupplyChanged();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnSupplyChanged());
		}
	}
}
