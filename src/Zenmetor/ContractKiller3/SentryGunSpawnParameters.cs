/*
 * Inspector options held next to a required EnemySpawnNode: a mount type (floor, wall or ceiling)
 * and a behaviour type.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
[RequireComponent(typeof(EnemySpawnNode))]
public class SentryGunSpawnParameters : MonoBehaviour
{
	public enum MountType
	{
		Floor,
		Wall,
		Ceiling
	}
	
	public MountType mountType;
	
	public enum BehaviourType
	{
		TargetPlayer,
		Timed
	}
	
	public BehaviourType behaviourType;
}
}
