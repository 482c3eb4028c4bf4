/*
 * ScriptableObject that holds a link's target node and a UseNavMesh flag (true by default), both
 * serialized. The constructor is protected; UnitNode.CreateLink makes instances with
 * ScriptableObject.CreateInstance and sets the target through Init.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[System.Serializable]
	public class UnitNodeLink : ScriptableObject
	{
		[SerializeField]
		private UnitNode		_linkedNode;
		public UnitNode LinkedNode { get { return _linkedNode; } }

		[SerializeField]
		private bool			_useNavMesh = true;
		public bool UseNavMesh { get { return _useNavMesh; } set { _useNavMesh = value; } }

		protected UnitNodeLink() {}

		public void Init(UnitNode node)
		{
			_linkedNode = node;
		}
	}
}
