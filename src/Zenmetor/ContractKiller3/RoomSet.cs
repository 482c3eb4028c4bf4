/*
 * Asset listing room ids, loaded by name from a Resources folder; the two constants are the paths
 * of two known sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RoomSet : ScriptableObject
	{
        public const string SET_01_FILENAME = "Prototype/RoomSets/room_set_01";
        public const string SET_02_FILENAME = "Prototype/RoomSets/room_set_02";

        public List<string> RoomIDs;

        public static RoomSet Load(string filename)
        {
            return (RoomSet)Resources.Load(filename);
        }
	}
}
