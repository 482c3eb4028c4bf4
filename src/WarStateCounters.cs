/*
 * Per-unit counters for the war state: per-node values that NewNode resets, plus a running
 * relocation count and the last known hp fraction.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

public class WarStateCounters
{
	public int nodeShootingSessions;
	
	public bool nodeHadDamage;
	public float nodeArrivalTimestamp;

	public int relocationsCount;
	public float hpPortionLeft = 1f;


	public void NewNode()
	{
		nodeShootingSessions = 0;
		nodeHadDamage = false;
		nodeArrivalTimestamp = Time.time;
		relocationsCount++;
	}
}
