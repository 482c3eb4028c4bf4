/*
 * Sends a Started or Finished marker to OnFinalSequence subscribers; the nested Type enum shadows
 * System.Type inside this class.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessageFinalSequence : Message
	{
		/// <summary>
		/// Implicit values: Started is 0, which is also default(Type), and Finished is 1.
		/// </summary>
		public enum Type
		{
			Started,
			Finished	
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnFinalSequence(Type messageType);
		}
		
		public void Send(Type messageType)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnFinalSequence(messageType));
		}
	}
}
