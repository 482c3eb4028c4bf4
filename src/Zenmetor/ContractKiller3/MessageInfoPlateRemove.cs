/*
 * Passes the InfoPlate reference to OnInfoPlateRemove subscribers; InfoPlate comes from the HUD
 * namespace imported here.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class MessageInfoPlateRemove : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInfoPlateRemove(InfoPlate plate);
		}

		public void Send(InfoPlate plate)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnInfoPlateRemove(plate));
		}
	}
}
