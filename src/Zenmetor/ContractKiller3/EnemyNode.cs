/*
 * Enemy-side node that adds a serialized spawn-point flag and a runtime occupied flag.
 * GetIdleProcessingInstructions returns a new default instructions object on each call.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class EnemyNode : UnitNode, IOccupiedNode, ISpawnNode
	{
		[SerializeField]
		private bool				isSpawnPoint;
		/// <summary>
		/// Not serialized, so every instance starts unoccupied whatever the scene holds.
		/// </summary>
		private bool				_occupied;
		
		public bool IsSpawn
		{
			get
			{
				return isSpawnPoint;
			}
			set
			{
				isSpawnPoint = value;
			}
		}
		
		public bool IsOccupied
		{
			get
			{
				return _occupied;
			}
			set
			{
				_occupied = value;
			}
		}
		
		public IIdleNodeProcessingInstructions	GetIdleProcessingInstructions()
		{
			return new DefaultIdleNodeProcessingInstructions();
		}
		
	}
}
