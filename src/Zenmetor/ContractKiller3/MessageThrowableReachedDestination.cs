using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Throwable-landing notification: Send captures the landing position and the ThrowableWeapon,
	/// and SendAll's callback passes both to OnThrowableReachedDestination on subscribers cast to
	/// ISubscriber.
	/// </summary>
	public class MessageThrowableReachedDestination: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnThrowableReachedDestination(Vector3 position, Zenmetor.ContractKiller3.ThrowableWeapon weapon);
		}
		
		public void Send(Vector3 position, Zenmetor.ContractKiller3.ThrowableWeapon weapon)
		{
			SendAll(m => (m as ISubscriber).OnThrowableReachedDestination(position, weapon));
		}
	}
}
