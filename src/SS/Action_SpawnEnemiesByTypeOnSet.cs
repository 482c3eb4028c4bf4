/*
 * Spawns by enemy type on every EnemySpawnNode under a parent transform.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
	public class Action_SpawnEnemiesByTypeOnSet : Action_SpawnEnemiesByType
	{
        public Transform Parent;

        private List<EnemySpawnNode> _spawnNodes;

        public override void Init()
        {
            base.Init();
            CollectSpawnNodes();
        }

        public override void Release()
        {
            _spawnNodes = null;
            base.Release();
        }

        public override List<EnemySpawnNode> GetSpawnNodes()
        {
            return _spawnNodes;
        }

        /// <summary>
        /// The nodes are gathered once in Init, so nodes added or activated later are not used.
        /// GetComponentsInChildren includes Parent itself and skips inactive objects.
        /// </summary>
        private void CollectSpawnNodes()
        {
            _spawnNodes = new List<EnemySpawnNode>(Parent.GetComponentsInChildren<EnemySpawnNode>());
        }
    }
}
