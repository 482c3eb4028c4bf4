
/*
 * Relays whether the player is controlling the camera; the bool reaches
 * OnPlayerCameraControllStateChanged, whose name differs from the class name.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerControllCamera : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerCameraControllStateChanged(bool controlling);
		}
		
		public void Send(bool controlling)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerCameraControllStateChanged(controlling));
		}
	}
}
