/*
 * Holds the actor's current weapon and can attach it to a right-hand mount; the weapon setter only
 * stores the value, and mounting happens through ChangeWeapon.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.CharacterActor
{
	public class CharacterWeaponBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, IWeaponBehaviour
	{
		private IWeapon _weapon;

		protected bool isInitialized { get; private set; }
		protected Transform _rightHandMount;

		public virtual event Action<IWeapon, IWeapon> weaponChangedEvent;

		public virtual IWeapon weapon
		{
			get { return _weapon; }
			set { _weapon = value; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			isInitialized = true;
		}

		public override void Cleanup()
		{
			isInitialized = false;
			_rightHandMount = null;
			base.Cleanup();
		}

		protected virtual void ChangeWeapon()
		{
			MountWeaponsAfterChange();
		}

		protected void MountWeaponsAfterChange()
		{
			// Skipped unless the weapon is a Component and a mount is set; this class only ever
			// clears _rightHandMount, so a derived class must assign it. The weapon is parented
			// with zero offset and activated.
			var component = _weapon as Component;
			if (component == null || _rightHandMount == null)
			{
				return;
			}
			var t = component.transform;
			t.parent = _rightHandMount;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			component.gameObject.SetActive(true);
		}
	}
}
