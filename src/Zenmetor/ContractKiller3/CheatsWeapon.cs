/*
 * Implements IWeapon as an inert weapon. It has no transform or owner, ignores assignments and
 * reports an impact force factor of 1.
 */
using System;
using Zenmetor.Destructible;
using UnityEngine;
namespace Zenmetor.ContractKiller3 {
	public class CheatsWeapon : IWeapon {
		// IWeapon implementation
		public UnityEngine.Transform transform {
			get { return null; }
			set {}
		}
		
		public object owner {
			get { return null; }
			set {}
		}
		
		[Obsolete("Will be replaced by the one in the DamageDescription.")]
		public float impactForceFactor {
			get { return 1; }
		}
	}
}
