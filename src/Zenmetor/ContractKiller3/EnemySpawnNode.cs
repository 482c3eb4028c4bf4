/*
 * Enemy node that adds a delay value and an enemy classes string.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnemySpawnNode : EnemyNode
	{
		public float Delay;
		public string EnemyClassesList;
	}
}
