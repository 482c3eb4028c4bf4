/*
 * Keeps one shared message object per message type, created on first Get, so every sender and
 * subscriber of a type reaches the same subscriber set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public static class GameMessenger
	{
		#region Inner classes

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() :
				base() {
				SetLoggerName("Zenmetor.ContractKiller3.GameMessenger");
			}
		}

		#endregion

		#region Methods
		private static List<Message> _messages = new List<Message>();

		public static T Get<T>() where T : Message, new()
		{
			// Matches with is, so a stored instance of a type derived from T also satisfies the
			// lookup.
			Message message = _messages.Find(m => m is T);
			if (message == null)
			{
				// new message should be created
				message = new T();
				_messages.Add(message);
			}

			return message as T;
		}

		public static void UnsubscribeFromAll(Message.ISubscriber subscriber)
		{
			foreach(Message message in _messages)
			{
				message.Unsubscribe(subscriber);
			}
		}
		#endregion

	}
}
