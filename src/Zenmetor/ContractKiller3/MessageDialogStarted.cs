/*
 * Forwards a ModalDialogContent reference to ISubscriber implementers via SendAll; subscribers get
 * the same object the sender passed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageDialogStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDialogStarted(ModalDialogContent dialog);
		}
		
		public void Send(ModalDialogContent dialog)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnDialogStarted(dialog));
		}
	}
}
