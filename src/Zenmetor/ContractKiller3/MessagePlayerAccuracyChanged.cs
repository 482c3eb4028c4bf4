/*
 * Relays a float dispersion value to OnAccuracyChanged; the subscriber method name differs from
 * the message class name.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerAccuracyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyChanged(float dispersion);
		}
		
		public void Send(float dispersion)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnAccuracyChanged(dispersion));
		}
	}
}
