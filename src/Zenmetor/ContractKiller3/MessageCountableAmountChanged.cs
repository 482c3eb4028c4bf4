/*
 * Announces a countable amount change by handing SendAll a callback that passes the id string and
 * int amount to each ISubscriber.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageCountableAmountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCountableAmountChanged(string id, int amount);
		}

		public void Send(string id, int amount)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnCountableAmountChanged(id, amount));
		}
	}
}
