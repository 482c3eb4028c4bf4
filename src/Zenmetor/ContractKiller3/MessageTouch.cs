using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Touch input notification: Send has SendAll's callback pass the touch kind (pressed, released
	/// or clicked) and screen position to OnTouch on subscribers.
	/// </summary>
	public class MessageTouch: Message
	{
		public enum Type
		{
			Pressed,
			Released,
			Clicked,
		};
		
		public interface ISubscriber: Message.ISubscriber
		{
			void OnTouch(MessageTouch.Type inputType, Vector2 screenPos);
		}
		
		public void Send(MessageTouch.Type inputType, Vector2 screenPos)
		{
			SendAll (m => (m as ISubscriber).OnTouch(inputType, screenPos));
		}
	}
}
