/*
 * Relays player events to OnPlayer subscribers; the nested Type enum shadows System.Type and has
 * only Died.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayer : Message
	{
		/// <summary>
		/// Died is 0 and therefore also default(Type).
		/// </summary>
		public enum Type
		{
			Died
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayer(Type messageType);
		}
		
		public void Send(Type messageType)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayer(messageType));
		}
	}
}
