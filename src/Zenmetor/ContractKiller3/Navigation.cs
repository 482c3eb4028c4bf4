/*
 * Gathers every NavigationPivot in the loaded scene under a new "Navigation" object. That object's
 * Navigation component registers itself as the static instance in Awake and caches the pivots
 * found among its children. GetPivotForRoom searches that cache by exact room name, returning null
 * when none matches, and Release drops the cache, destroys the object and clears the instance.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Navigation : MonoBehaviour
	{
		private const string SCENE_FILENAME_TEMPLATE = "Assets/Navigation/Scenes/{0}.unity";
		private const string OBJECT_NAME = "Navigation";
		
		private static Navigation _instance;
		
		private List<NavigationPivot> _pivots;
		
		public static void CreateObjectAndCollectPivots()
		{
			GameObject go = new GameObject(OBJECT_NAME);
			
			UnityEngine.Object[] pivots = FindObjectsOfType(typeof(NavigationPivot));
			foreach(UnityEngine.Object obj in pivots)
			{
				((NavigationPivot)obj).transform.parent = go.transform;
			}
			
			// The component is added after reparenting because its Awake runs during AddComponent
			// and must already see the pivots as children.
			go.AddComponent<Navigation>();
		}
		
		public static void Load(string navMesh)
		{
			Application.LoadLevel(navMesh);
		}
		
		public static NavigationPivot GetPivotForRoom(string roomName)
		{
			// Requires CreateObjectAndCollectPivots to have run and Release not yet called, since
			// it reads the static instance.
			return _instance._pivots.Find(pivot => pivot.RoomName.Equals(roomName));
		}
		
		public static void Release()
		{
			_instance._pivots = null;
			Destroy(_instance.gameObject);
			_instance = null;
		}
		
		private void Awake()
		{
			_instance = this;
			
			_pivots = new List<NavigationPivot>(GetComponentsInChildren<NavigationPivot>());
		}
	}
}
