/*
 * Extends node placing with moving to a node at a speed, plus an event raised with a UnitNode when
 * travel finishes.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public interface ITravelingBehaviour : INodePlacingBehaviour
	{
		event Action<UnitNode> travelFinishedEvent;
		void MoveToNode(UnitNode targetNode, float speed);
	}
}
