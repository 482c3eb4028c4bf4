/*
 * Loads the UnitNodeMark prefab from Resources and places a small copy under a visible unit node
 * as a marker. LoadPrefab must run before AttachVisualObjectToNode, because the instance is made
 * from the cached _prefab.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class RoomNodeVisualizer : MonoBehaviour
	{
		private const string VISUAL_OBJECT_PREFAB_PATH = "Units/Prefabs/UnitNodeMark";
		private const string VISUAL_OBJECT_NAME_TEMPLATE = "{0}_visual";
		private UnityEngine.Object _prefab;

		private void	Start()
		{
			
		}

		private void LoadPrefab()
		{
			_prefab = Resources.Load(VISUAL_OBJECT_PREFAB_PATH);
		}

		private void AttachVisualObjectToNode(UnitNode node)
		{
			// Nodes with IsVisible off get no marker.
			if(false == node.IsVisible)
				return;
			// The copy sits at the node's position, is scaled to 0.3 on each axis relative to its
			// new parent, and is named after the node: node "N1" gives "N1_visual".
			GameObject obj = Instantiate(_prefab) as GameObject;
			obj.transform.parent = node.transform;
			obj.transform.position = node.transform.position;
			obj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			obj.name = string.Format(VISUAL_OBJECT_NAME_TEMPLATE, node.name);
		}

	}
	
}
