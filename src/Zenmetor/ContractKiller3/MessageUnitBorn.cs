using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Unit-spawn notification: Send has SendAll's callback pass the Unit and whether it is in war
	/// state to OnUnitBorn on subscribers.
	/// </summary>
	public class MessageUnitBorn: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitBorn(Unit unit, bool inWarState);
		}
		
		public void Send(Unit unit, bool inWarState)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as ISubscriber).OnUnitBorn(unit, inWarState);
			});
		}
	}
}
