
/*
 * Parameterless notification: Send gives SendAll a callback invoking OnDialogsSetVisibility on
 * each subscriber it is handed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageDialogsSetVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDialogsSetVisibility();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnDialogsSetVisibility());
		}
	}
}
