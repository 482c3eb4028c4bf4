/*
 * Room marker: Create makes a new root GameObject at a world position holding a pivot tagged with
 * the room name.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class NavigationPivot: MonoBehaviour
	{
		public string RoomName;
		
		public static void Create(string pivotName, string roomName, Vector3 _pos)
		{
			GameObject parent = new GameObject(pivotName);
			parent.transform.position = _pos;
			
			NavigationPivot pivot = parent.AddComponent<NavigationPivot>();
			pivot.RoomName = roomName;
		}
	}
}
