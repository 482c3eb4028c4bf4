/*
 * Asks subscribers to add an info plate: Send captures the world position, text and Color in one
 * callback passed to SendAll.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageInfoPlateAdd : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInfoPlateAdd(Vector3 worldPos ,string info, Color color);
		}
		
		public void Send(Vector3 worldPos, string info, Color color)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnInfoPlateAdd(worldPos,info,color));
		}
	}
}
