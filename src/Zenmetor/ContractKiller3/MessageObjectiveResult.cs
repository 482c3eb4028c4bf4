/*
 * Passes an ObjectiveResult from Send to OnObjectiveResult on each subscriber reached through
 * SendAll.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageObjectiveResult : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnObjectiveResult(ObjectiveResult result);
		}
		
		public void Send(ObjectiveResult result)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnObjectiveResult(result));
		}
	}
}
