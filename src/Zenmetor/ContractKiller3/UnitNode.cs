/*
 * Base node of the unit graph. It holds a visibility flag, Frontline and Zone numbers, a
 * transitional flag, a serialized list of outgoing links and a parent room. The static helpers
 * manage directed links: Connect adds a link only to nodeFrom, and asserts the pair is not linked
 * yet. Disconnect asserts the link exists, then removes it. Link objects are ScriptableObject
 * instances made through the virtual CreateLink, which a subclass can override to choose the link
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UnitNode : MonoBehaviour
	{
		public bool IsVisible = true;

		public int Frontline;
		public int Zone;

		public bool				IsTransitional;

		[SerializeField]
		List<UnitNodeLink>		_links	= new List<UnitNodeLink>();
		public List<UnitNodeLink> Links	{ get { return _links; } }

		/// <summary>
		/// Not serialized; set at runtime through SetParentRoom.
		/// </summary>
		GameObject _room;
		public GameObject ParentRoom
		{
			get	{	return _room;	}
		}

		public virtual bool isCover
		{
			get { return false; }
		}

		protected virtual UnitNodeLink CreateLink(UnitNode node)
		{
			return CreateLink<UnitNodeLink>(node);
		}

		public void SetParentRoom(GameObject room)
		{
			_room = room;
		}

		public static void Connect(UnitNode nodeFrom, UnitNode nodeTo)
		{
			Assertion.Check(false == IsNodesLinked(nodeFrom, nodeTo),
				"Node {0} already linked to node {1}, cannot connect", nodeFrom, nodeTo);
			nodeFrom._links.Add(nodeFrom.CreateLink(nodeTo));
		}

		public static void Disconnect(UnitNode nodeFrom, UnitNode node)
		{
			Assertion.Check(IsNodesLinked(nodeFrom, node),
				"Node {0} have not link to node {1}, cannot disconnect", nodeFrom, node);
			// Removes every link from nodeFrom to that node, not just the first.
			nodeFrom._links.RemoveAll(link => link.LinkedNode == node);
		}

		public static void ClearAllLinks(UnitNode node)
		{
			node._links.Clear();
		}

		public static bool IsNodesLinked(UnitNode nodeFrom, UnitNode nodeTo)
		{
			return (null != nodeFrom._links.Find(link => link.LinkedNode == nodeTo));
		}

		public static void DeleteNullLinks(UnitNode node)
		{
			// Null links are removed first, so the second predicate never reads LinkedNode on a
			// null link.
			node._links.RemoveAll(link => link == null);
			node._links.RemoveAll(link => link.LinkedNode == null);
		}

		public static NodeLinkType CreateLink<NodeLinkType>(UnitNode node) where NodeLinkType : UnitNodeLink 
		{
			NodeLinkType nodeLink = ScriptableObject.CreateInstance<NodeLinkType>();
			nodeLink.Init(node);
			return nodeLink;
		}
	}
}
