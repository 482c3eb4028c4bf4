/*
 * Spawns by enemy type on a fixed list of spawn nodes set in the inspector, returning that list
 * itself.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnNodes : Action_SpawnEnemiesByType
	{
        public List<EnemySpawnNode> SpawnNodes;

        public override List<EnemySpawnNode> GetSpawnNodes()
        {
            return SpawnNodes;
        }
    }
}
