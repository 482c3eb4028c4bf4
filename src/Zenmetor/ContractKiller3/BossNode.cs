/*
 * An EnemyNode subtype that adds only an empty public constructor.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BossNode : EnemyNode
	{
		public BossNode() {
		}
	}
}
