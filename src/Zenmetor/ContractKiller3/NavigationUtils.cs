/*
 * Decides whether the loaded scene is a room navigation mesh. It gathers every RoomRef's nav-mesh
 * scene names into a set, which drops duplicates, then checks the current level name against them.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

	public static class NavigationUtils
	{
		public static bool CurrentLevelIsNavigation(IReference reference)
		{
			string currentLevel = Application.loadedLevelName;
			List<string> navs = new List<string>(GetRoomNavMeshes(reference));
			// List.Contains compares strings exactly, so the level name must match a nav-mesh name
			// in case and spelling.
			return navs.Contains(currentLevel);
		}
		
		public static IEnumerable<string> GetRoomNavMeshes(IReference reference)
		{
			HashSet<string> navs = new HashSet<string>();
			
			foreach (Zenmetor.ContractKiller3.Model.RoomRef roomRef in reference.GetAll<Zenmetor.ContractKiller3.Model.RoomRef>())
			{
				foreach (string navs1 in roomRef.GetNavMeshes())
					navs.Add(navs1);
			}
			return navs;
		}
	}
}
