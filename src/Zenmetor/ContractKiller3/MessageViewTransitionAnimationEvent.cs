
/*
 * Transition animation notification: Send has SendAll's callback pass the ViewTransitionEvents
 * value to OnViewTransitionAnimationEvent on subscribers cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageViewTransitionAnimationEvent: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent);
		}
		
		public void Send(ViewTransitionEvents animationEvent)
		{
			SendAll(m => (m as ISubscriber).OnViewTransitionAnimationEvent(animationEvent));
		}
	}
}
