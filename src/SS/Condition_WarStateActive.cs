/*
 * Latches true when any unit war-state activation message arrives between Init and Release. Init
 * clears the flag, and nothing else clears it.
 */
using Zenmetor.ContractKiller3;

namespace SS {
	public class Condition_WarStateActive : Condition, Message.ISubscriber, MessageUnitWarStateActivated.ISubscriber {
		private bool _warStateActive;

		public override void Init() {
			base.Init();
			GameMessenger.Get<MessageUnitWarStateActivated>().Subscribe(this);
			_warStateActive = false;
		}

		public override void Release() {
			GameMessenger.Get<MessageUnitWarStateActivated>().Unsubscribe(this);
			base.Release();
		}

		public void OnUnitWarStateActivated() {
			_warStateActive = true;
		}
		
		public override bool Succeeded() {
			return _warStateActive;
		}
	}
}
