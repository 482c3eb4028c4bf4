/*
 * Completes when a MessageScript arrives whose type equals the one fixed in the constructor.
 * Messages of other types are ignored, and the flag resets on each start.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForScriptMessage : TutorialStep,
                                                     MessageScript.ISubscriber
    {
		/// <summary>
		/// The only script message type that ends this step.
		/// </summary>
		readonly MessageScript.Type _messageType;
		bool _messageReceived;

		public TutorialStep_WaitForScriptMessage(MessageScript.Type messageType) 
		{
			_messageType = messageType;
		}

		protected override void OnStart()
		{
			_messageReceived = false;

			GameMessenger.Get<MessageScript>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			GameMessenger.Get<MessageScript>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _messageReceived;
		}

		public void OnScriptMessage(MessageScript.Type messageType)
		{
			if (messageType == _messageType)
			{
				_messageReceived = true;
			}
		}
	}
}
