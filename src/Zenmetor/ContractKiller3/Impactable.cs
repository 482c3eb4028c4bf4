/*
 * A hit target that takes an impulse along the hit direction, scaled by its own force and the
 * weapon's factor, when its rigidbody is not kinematic.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class Impactable : Hitable
	{
		public float impactForce = 1f;

		public virtual void Impact(IWeapon weapon, Vector3 direction)
		{
			var body = rigidbody;
			if (body != null && !body.isKinematic)
			{
				body.AddForce(direction.normalized * impactForce * weapon.impactForceFactor, ForceMode.Impulse);
			}
		}
	}
}
