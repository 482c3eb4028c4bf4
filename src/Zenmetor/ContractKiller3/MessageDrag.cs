/*
 * Relays a Vector2 drag delta to OnDrag subscribers; being a struct, the delta is copied per call.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageDrag : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDrag(Vector2 delta);
		}
		
		public void Send(Vector2 delta)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnDrag(delta));
		}
	}
}
