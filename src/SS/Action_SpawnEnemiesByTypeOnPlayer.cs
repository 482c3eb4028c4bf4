/*
 * Spawns by enemy type on the spawn nodes assigned, through a PlayerNodeAssignedSpawns component,
 * to the node the protagonist occupies when the action is performed. An assertion reports when
 * that component is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnPlayer : Action_SpawnEnemiesByType
	{

        public override List<EnemySpawnNode> GetSpawnNodes()
        {
            var pn = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
            var pnas = pn.GetComponent<PlayerNodeAssignedSpawns>();
            Assertion.Check(pnas != null, "Cannot find component PlayerNodeAssignedSpawns on player node {0}", pn.name);

            return pnas.SpawnNodes;
        }
    }
}
