/*
 * Orders units by squared distance from a base point, farthest first, because y's distance is
 * compared against x's.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UnitDistanceComparer: System.Collections.Generic.IComparer<Unit>
    {
        private Vector3 _basePosition;
        
        public UnitDistanceComparer(Vector3 basePosition)
        {
            _basePosition = basePosition;
        }
        
        public int Compare(Unit x, Unit y)
        {
            // Squared lengths keep the same order without a square root; distances of 3 and 5
            // compare as 9 and 25.
            return (y.transform.position - _basePosition).sqrMagnitude.CompareTo(
                (x.transform.position - _basePosition).sqrMagnitude);
        }
    }
}
