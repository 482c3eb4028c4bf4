namespace Zenmetor.ContractKiller3 {
	/// <summary>
	/// Broadcasts one of the script event types to every subscriber of this message.
	/// </summary>
	public class MessageScript : Message {
		public enum Type {
			AllowKillAllObjective,
			WaveKilled,
			WaveSpawned,
		}

		public interface ISubscriber : Message.ISubscriber {
			void OnScriptMessage(Type messageType);
		}

		public void Send(Type messageType) {
			SendAll(delegate(Message.ISubscriber subscriber) {
				(subscriber as ISubscriber).OnScriptMessage(messageType);
			});
		}
	}
}
