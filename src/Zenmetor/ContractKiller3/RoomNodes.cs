/*
 * Chooses which of a room's node sets is used and indexes its nodes. A selector keeps one
 * UnitNodesSet under the room and destroys the rest, picking either at random among active sets or
 * by exact name. RoomNodes.Create then groups the chosen set's UnitNodes by frontline index.
 * Queries walk that grouping: free firing nodes by frontline and zone, lookups by specification,
 * and a cached flat list of all nodes. A separate map, filled through AddHiddingNodeMapping, links
 * colliders to hiding nodes.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public interface INodeSpecification
	{
		bool IsSatisfied(UnitNode node);
	}


	public interface INodeSetSelector
	{
		UnitNodesSet SelectNodeSet(GameObject gameObject);
	}

	public class NodeSetSelectorRandom : INodeSetSelector
	{           
		public UnitNodesSet SelectNodeSet(GameObject room)
		{                
			// Inactive sets are included, so they are destroyed too, but only active ones can be
			// chosen.
			var nodeSets = new List<UnitNodesSet>(room.GetComponentsInChildren<UnitNodesSet>(true));
		    var activeNodeSet = nodeSets.FindAll(n => n.gameObject.activeSelf);

			// Int Random.Range excludes the maximum, so every active set can be picked; with no
			// active set, the index is 0 and indexing the empty list throws.
			var result = activeNodeSet[UnityEngine.Random.Range(0, activeNodeSet.Count)];
			foreach (var nodeSet in nodeSets)
			{
				if (nodeSet != result)
				{
					GameObject.Destroy(nodeSet.gameObject);
					nodeSet.gameObject.SetActive(false);
				}
			}
			return result;
		}
	}

	public class NodeSetSelectorImplicit : INodeSetSelector
	{
		string _setName;

		public NodeSetSelectorImplicit(string name)
		{
			_setName = name;
		}

		/// <summary>
		/// Every set with a different name is switched off and destroyed. If several share the
		/// name, all of them are kept and the last one is returned. No match triggers the
		/// assertion.
		/// </summary>
		public UnitNodesSet SelectSetByName(UnitNodesSet[] nodeSets)
		{
			UnitNodesSet sel = null;

			for (int i = 0; i < nodeSets.Length; ++i)
			{
				if (nodeSets[i].name != _setName)
				{
					Debug.Log("Destroying UnitNodesSet with name " + nodeSets[i].name);
					nodeSets[i].gameObject.SetActive(false);
					GameObject.Destroy(nodeSets[i].gameObject);
				}
				else
				{
					sel = nodeSets[i];
				}
			}

			Assertion.Check(sel != null, "Cannot find nodeset with name {0}", _setName);
			return sel;
		}

		public UnitNodesSet SelectNodeSet(GameObject room)
		{
			var nodeSets = room.GetComponentsInChildren<UnitNodesSet>(true);

			return SelectSetByName(nodeSets);
		}
	}

	public class RoomNodes
	{

		Dictionary<UnityEngine.Collider, UnitNode[]> _hiddingNodesByColliders = new Dictionary<UnityEngine.Collider, UnitNode[]>();
		Dictionary<int, List<UnitNode>> _frontlines = new Dictionary<int, List<UnitNode>>();

		List<Collider> _storedCollidersToNodes = new List<Collider>();

		UnitNodesSet _targetNodesSet;
		public UnitNodesSet GetNodesSet()
		{
			return _targetNodesSet;
		}

		/// <summary>
		/// Nodes under the chosen set are grouped by their Frontline value, one list per index.
		/// </summary>
		public static RoomNodes Create(GameObject room, INodeSetSelector selector)
		{
			RoomNodes nodeset = new RoomNodes();
			UnitNodesSet targetNodesSet = selector.SelectNodeSet(room);

			Debug.LogFormat("Loading nodeset: {0} for room {1}", targetNodesSet.name, room.name);

			UnitNode[] allNodes = targetNodesSet.GetComponentsInChildren<UnitNode>();
			foreach (var node in allNodes)
			{
				if(!nodeset._frontlines.ContainsKey(node.Frontline))
				{
					nodeset._frontlines.Add(node.Frontline, new List<UnitNode>());
				}

				nodeset._frontlines[node.Frontline].Add(node);
			}

			nodeset._targetNodesSet = targetNodesSet;

			return nodeset;
		}

		public void AddHiddingNodeMapping(UnityEngine.Collider collider, UnitNode[] node)
		{
			// Dictionary.Add throws if the collider is already mapped.
			_hiddingNodesByColliders.Add(collider, node);
		}

		public UnitNode[] GetHiddingNodesByCollider(UnityEngine.Collider collider)
		{
			if (_hiddingNodesByColliders.ContainsKey(collider))
			{
				return _hiddingNodesByColliders[collider];
			}

			return null;
		}

		/// <summary>
		/// Returns null, not an empty list, when no free firing node matches; callers test for
		/// null.
		/// </summary>
		public List<EnemyFiringNode> GetFreeFiringNodes(int frontline, int zone)
		{
			List<EnemyFiringNode> nodesList = null;
			List<UnitNode> frontlineNodes;
			_frontlines.TryGetValue(frontline, out frontlineNodes);

			if(frontlineNodes != null)
			{
				foreach (var node in frontlineNodes)
				{
					if (node.Zone != zone)
						continue;
					var fireNode = node as EnemyFiringNode;
					if (fireNode != null)
					{

						if (!fireNode.IsOccupied)
						{
							if (nodesList == null)
								nodesList = new List<EnemyFiringNode>();
							nodesList.Add(fireNode);

						}
					}
				}
			}

			return nodesList;
		}

		public List<EnemyFiringNode> GetFreeCoveredFirinigNodesGroup(int frontline, int zone)
		{
			List<EnemyFiringNode> nodesList = null;
			List<UnitNode> frontlineNodes;
			_frontlines.TryGetValue(frontline, out frontlineNodes);

			if (frontlineNodes != null)
			{
				foreach (var node in frontlineNodes)
				{
					if (node.Zone != zone)
						continue;
					var fireNode = node as EnemyFiringNode;
					if (fireNode != null)
					{

						// Same as GetFreeFiringNodes but keeps only CoveredFiringNode instances.
						if (!fireNode.IsOccupied && fireNode is CoveredFiringNode)
						{
							if(nodesList == null)
								nodesList = new List<EnemyFiringNode>();
							nodesList.Add(fireNode);
						}
					}
				}
			}
			return nodesList;
		}

		/// <summary>
		/// Returns the first match in dictionary key order, then list order, or null when nothing
		/// matches.
		/// </summary>
		public UnitNode Get(INodeSpecification spec)
		{
			var frontlines = new List<int>(_frontlines.Keys);
			for (int front = 0; front < frontlines.Count; front++)
			{
				var nodesList = _frontlines[frontlines[front]];
				for (int i = 0; i < nodesList.Count; ++i)
				{
					if (spec.IsSatisfied(nodesList[i]))
						return nodesList[i];
				}
			}

			return null;
		}

		public List<UnitNode> GetAll(INodeSpecification spec)
		{
			var result = new List<UnitNode>();
			var frontlines = new List<int>(_frontlines.Keys);

			for (int front = 0; front < frontlines.Count; front++)
			{
				var nodesList = _frontlines[frontlines[front]];
				for (int i = 0; i < nodesList.Count; ++i)
				{
					var node = nodesList[i];
					if (spec.IsSatisfied(node))
					{
						result.Add(node);
					}
				}
			}

			return result;
		}

		public List<UnitNode> GetAllNodesOfType<T>() where T : UnitNode
		{
			return GetAll(new NodeTypeSpecification<T>());
		}

		public string SetName
		{
			get { return _targetNodesSet.name; }
		}

		public void BackupColliderToNode(Collider collider)
		{
			_storedCollidersToNodes.Add(collider);
			// Moves the collider to the "Prop" layer and remembers it in the list.
			collider.gameObject.layer = LayerMask.NameToLayer("Prop");
		}

		public void RestoreColliderToNodes(Collider collider)
		{
			// Puts the collider back on the node-collider layer.
			collider.gameObject.layer = LayerMask.NameToLayer(Params.TagsAndLayers.NODE_COLLIDER_LAYER);
		}

        private List<UnitNode> _allnodes;
		public List<UnitNode> GetAllNodes()
		{
            // Built on first call and cached; _frontlines is filled only in Create, so the cache
            // stays current.
            if (_allnodes == null)
            {
                _allnodes = new List<UnitNode>();

                // Appends each frontline's list in turn, in the order of the dictionary's values.
                UnytilityExtensions.For(0, _frontlines.Count,
                    (i) => { _allnodes.AddRange(_frontlines.Values.ElementAt(i)); }
                    );
            }

			return _allnodes;
		}


		public static bool CloseEnough(UnityEngine.Vector3 extPoint, UnityEngine.Vector3 cachedPoint, float delta)
		{
			var diff = extPoint - cachedPoint;
			var cacheDist = diff.magnitude;

			// Strict comparison: a distance equal to delta does not count as close.
			return cacheDist < delta;
		}

	}
}
