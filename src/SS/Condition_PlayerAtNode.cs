/*
 * Succeeds while the protagonist's current travel node is the configured Node.
 */
using Zenmetor.ContractKiller3;

namespace SS {
	public class Condition_PlayerAtNode : Condition {
		public PlayerNode Node;
		
		public override bool Succeeded() {
			return GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode == Node;
		}
	}
}
