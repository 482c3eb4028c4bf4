using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Corpse notification: Send has SendAll's callback pass the corpse GameObject and whether it
	/// appeared or disappeared to OnUnitCorpseChanged on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitCorpseChanged: Message
	{
		public enum CorpseState
		{
			Appeared,
			Disappeared
		}
		
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitCorpseChanged(GameObject corpse, MessageUnitCorpseChanged.CorpseState state);
		}
		
		public void Send(GameObject corpse, CorpseState state)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as ISubscriber).OnUnitCorpseChanged(corpse, state);
			});
		}
	}
}
