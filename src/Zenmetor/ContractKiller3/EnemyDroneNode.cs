/*
 * A UnitNode that meets IOccupiedNode with a plain settable flag that starts false.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnemyDroneNode : UnitNode, IOccupiedNode
	{
        private bool _occupied = false;
        
		public EnemyDroneNode() {
		}

        public bool IsOccupied
        {
            get { return _occupied; }
            set { _occupied = value; }
        }

	}
}
