/*
 * Relays one of five game-flow events to OnGame subscribers through SendAll, using a single
 * message class instead of one per event.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessageGame : Message
	{
		/// <summary>
		/// Values are implicit, so LevelFinished is 0 and default; inserting a member renumbers all
		/// later ones.
		/// </summary>
		public enum Type
		{
			LevelFinished,
			GameplayFinished,
			ResultDialogClosed,
			LevelUpDialogOpened,
			LevelUpDialogClosed,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnGame(Type messageType);
		}
		
		public void Send(Type messageType)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnGame(messageType));
		}
	}
}
