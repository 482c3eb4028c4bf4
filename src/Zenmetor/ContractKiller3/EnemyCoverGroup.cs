/*
 * Collects the EnemyFiringNode components on this GameObject and its children into one group, and
 * keeps a single occupied flag for the whole group.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class EnemyCoverGroup : MonoBehaviour
    {
        /// <summary>
        /// Empty until Start runs, so NodesList read earlier returns an empty list. The getter
        /// hands out this same instance.
        /// </summary>
        private List<EnemyFiringNode> _nodesList = new List<EnemyFiringNode>();
        private bool _occupied = false;   
        
        private void Start()
        {
            _nodesList = new List<EnemyFiringNode>(GetComponentsInChildren<EnemyFiringNode>());
            Occupied = false;
        }

        public List<EnemyFiringNode> NodesList
        {
            get { return _nodesList;  }
        }

        public bool Occupied
        {
            get { return _occupied; }
            set { _occupied = value; }
        }
    }
}
