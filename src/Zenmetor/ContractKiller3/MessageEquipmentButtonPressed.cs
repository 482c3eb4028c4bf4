
/*
 * Argument-free notification: Send builds a callback calling OnEquipmentButtonPressed and hands it
 * to SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEquipmentButtonPressed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEquipmentButtonPressed();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnEquipmentButtonPressed());
		}
	}
}
