/*
 * Composable node filters used by RoomNodes.Get and GetAll. Each specification tests one property:
 * spawn flag, player node type or player objective type. And combines any two into one that needs
 * both, so filters chain as spec.And(other). Nodes of the wrong kind fail the test instead of
 * throwing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class NodeCompositeSpecification : INodeSpecification
	{
		public abstract bool IsSatisfied(UnitNode node);

		public NodeCompositeSpecification And(INodeSpecification other)
		{
			return new NodeAndSpecification(this, other);
		}
	}

	public class NodeAndSpecification : NodeCompositeSpecification
	{
		INodeSpecification _spec1;
		INodeSpecification _spec2;

		public NodeAndSpecification(INodeSpecification spec1, INodeSpecification spec2)
		{
			_spec1 = spec1;
			_spec2 = spec2;
		}

		public override bool IsSatisfied(UnitNode node)
		{
			// Short-circuits: _spec2 is not asked when _spec1 fails.
			return _spec1.IsSatisfied(node) && _spec2.IsSatisfied(node);
		}
	}

	public class NodeSpawnSpecification : NodeCompositeSpecification
	{
		bool _isSpawn;

		public NodeSpawnSpecification(bool isSpawn)
		{
			_isSpawn = isSpawn;
		}

		public override bool IsSatisfied(UnitNode node)
		{
			ISpawnNode spawnNode = node as ISpawnNode;
			// Nodes that are not spawn nodes fail whatever _isSpawn is.
			if (spawnNode == null)
				return false;

			return spawnNode.IsSpawn == _isSpawn;
		}
	}

	public class NodePlayerTypeSpecification : NodeCompositeSpecification
	{
		PlayerNode.NodeType _playerNodeType;

		public NodePlayerTypeSpecification(PlayerNode.NodeType playerNodeType)
		{
			_playerNodeType = playerNodeType;
		}

		public override bool IsSatisfied(UnitNode node)
		{
			var playerNode = node as PlayerNode;
			if (playerNode == null)
				return false;

			return playerNode.Type == _playerNodeType;
		}

	}

	public class NodePlayerTypeObjectiveSpecification : NodePlayerTypeSpecification
	{
		PlayerNode.ObjectiveType _playerNodeObjectiveType;

		public NodePlayerTypeObjectiveSpecification(PlayerNode.ObjectiveType playerNodeObjectiveType)
		  : base(PlayerNode.NodeType.Objective)
		{
			_playerNodeObjectiveType = playerNodeObjectiveType;
		}

		public override bool IsSatisfied(UnitNode node)
		{
			if (!base.IsSatisfied(node))
				return false;

			// The base check has already confirmed a PlayerNode, so this cast is never null here.
			return (node as PlayerNode).NodeObjectiveType == _playerNodeObjectiveType;
		}

	}
}
