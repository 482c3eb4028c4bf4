/*
 * Reports crosshair visibility: Send wraps the bool in a callback so SendAll can invoke
 * OnCrosshairVisibilityChanged on every ISubscriber it reaches.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageCrosshairVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCrosshairVisibilityChanged(bool visible);
		}
		
		public void Send(bool visible)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnCrosshairVisibilityChanged(visible));
		}
	}
}
