/*
 * Latches true once a node-change-started message names ToNode. It subscribes in Init and
 * unsubscribes in Release, so only messages received between the two count.
 */
using Zenmetor.ContractKiller3;

namespace SS {
	public class Condition_PlayerNodeChangeStarted : Condition, Message.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber {
		public PlayerNode ToNode;

		private bool _nodeChangeStarted;

		public override void Init() {
			base.Init();
			_nodeChangeStarted = false;
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
		}

		public override void Release() {
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
		    base.Release();
		}

		public void OnPlayerNodeChangeStarted(PlayerNode node) {
			if (node == ToNode) {
				// Nothing here resets the flag, so later moves elsewhere leave it true until the
				// next Init.
				_nodeChangeStarted = true;
			}
		}

		public override bool Succeeded() {
			return _nodeChangeStarted;
		}
	}
}
