/*
 * Grenade weapon whose projectiles stick. It reads an extra sound id from its config and plays
 * that sound at the grenade's position whenever one of its grenades sticks.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class StickyGrenadeWeapon : GrenadeWeapon
	{
		private string _stickySoundId = null;

		public override void Init (GrenadeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
		{
			base.Init (weaponRef, unit, sounds);
			// The config must be a StickyGrenadeWeaponRef and the prefab must hold a
			// StickyGrenadeThrowableObject, because both casts here and below assume it.
			_stickySoundId = (weaponRef as StickyGrenadeWeaponRef).sticky_sound_id;
		}

		public override ThrowableObject PrepareThrowableObject ()
		{
			ThrowableObject obj = base.PrepareThrowableObject ();

			(obj as StickyGrenadeThrowableObject).StickEvent += OnStick;

			return obj;
		}

		public void OnStick(StickyGrenadeThrowableObject grenade)
		{
			_throwableSounds.Play (_stickySoundId, grenade.transform.position);
		}
	}
}
