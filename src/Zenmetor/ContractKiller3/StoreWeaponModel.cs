/*
 * Holds transform references for a weapon model shown in the store and, in the editor, draws a
 * yellow sphere at the rotation pivot.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreWeaponModel : MonoBehaviour
	{
		public Transform Weapon = null;
		public Transform RotationPivot = null;
		
		public Transform SilencerDummy = null;

		public const float GIZMO_SPHERE_RADIUS = 0.04f;
		
		private void OnDrawGizmos()
		{
			if (RotationPivot != null)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(RotationPivot.position, GIZMO_SPHERE_RADIUS);
			}
		}
	}
}
