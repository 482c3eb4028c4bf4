/*
 * Hit-point damage model. Awake sets hp to the maximum and claims every child Hitable that has no
 * owner. ReceiveDamage ignores hits while disabled, destroyed, immune or at zero hp; otherwise it
 * subtracts the damage, records the hit, and either destroys the object or raises the damage
 * event. Heal restores hp up to the maximum and can clear the destroyed state.
 */
using System;
using UnityEngine;

namespace Zenmetor.Destructible
{
	public enum DamageResult
	{
		Ignored,
		Damaged,
		Destructed,
	}

	public interface IWeapon
	{
		Transform transform { get; }
		object owner { get; set; }
		float impactForceFactor { get; }
	}

	public interface ISelfMountingWeapon
	{
		bool IsMounted { get; }
		void MountTo(Transform mount);
		void Drop();
	}

	public class Destructible : Hitable
	{
		[SerializeField]
		private float _maxHP = 100f;

		[SerializeField]
		private bool _ignoreDamage;

		public event Action<Destructible, IWeapon, DamageDescription, Hitable> receiveDamageEvent;
		public event Action<Destructible, IWeapon, DamageDescription, Hitable> destructedEvent;

		/// <summary>
		/// Starts at 100 but is reset from _maxHP in Awake and whenever maxHP is set.
		/// </summary>
		public float hp { get; protected set; } = 100f;

		public float maxHP
		{
			get { return _maxHP; }
			set
			{
				_maxHP = value;
				// Setting the maximum also refills hp to that value.
				hp = value;
			}
		}

		public virtual bool ignoreDamage
		{
			get { return _ignoreDamage; }
		}

		public bool isDestructed { get; private set; }
		public float lastDeltaHP { get; private set; }
		public Vector3 lastHitPoint { get; private set; }

		protected virtual void Awake()
		{
			hp = _maxHP;
			foreach (var hitable in GetComponentsInChildren<Hitable>(true))
			{
				if (hitable.destructible == null)
				{
					hitable.destructible = this;
				}
			}
		}

		public void Heal(float amount)
		{
			// Negative hp counts as 0 first; for example, hp 30 with max 100 healed by 80 gives
			// 100.
			hp = Mathf.Min(maxHP, Mathf.Max(hp, 0f) + amount);
			if (hp > 0f)
			{
				isDestructed = false;
			}
		}

		protected virtual float GetActualDamage(DamageDescription damage)
		{
			return damage.damage;
		}

		public virtual DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable = null)
		{
			if (!enabled || isDestructed || ignoreDamage || hp <= 0f)
			{
				return DamageResult.Ignored;
			}

			float amount = GetActualDamage(damage);
			// The hp actually lost, capped at current hp; for example, 50 damage at 30 hp records
			// 30.
			lastDeltaHP = Mathf.Min(amount, hp);
			var projectile = damage as ProjectileDamageDescription;
			// The hit point is the projectile impact if there is one, otherwise the hit part's
			// position, otherwise this object's position.
			lastHitPoint = projectile != null ? projectile.ImpactPosition : (hitable != null ? hitable.transform.position : transform.position);
			hp -= amount;

			DamageResult result;
			if (hp <= 0f)
			{
				Die(weapon, damage, hitable);
				result = DamageResult.Destructed;
			}
			else
			{
				// Damage below Single.Epsilon, including zero or negative damage, counts as
				// ignored and raises no event, although hp has already been changed.
				result = amount < Single.Epsilon ? DamageResult.Ignored : DamageResult.Damaged;
			}

			// On destruction this event fires too, after destructedEvent.
			if (result != DamageResult.Ignored)
			{
				CallReceiveDamageEvent(weapon, damage, hitable);
			}
			return result;
		}

		protected void Die(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			// Keeps destructedEvent from firing a second time.
			if (isDestructed)
			{
				return;
			}
			hp = 0f;
			isDestructed = true;
			destructedEvent.InvokeEvent(this, weapon, damage, hitable);
		}

		protected void CallReceiveDamageEvent(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			receiveDamageEvent.InvokeEvent(this, weapon, damage, hitable);
		}
	}
}
