/*
 * Actor that turns its Destructible component's destruction into its own destructedEvent. Awake
 * subscribes to the component's event. The chain runs ReadyToDestruct and then Destruct, which
 * raises the event, so subclasses can override either step.
 */
using System;
using Zenmetor.Destructible;

namespace Zenmetor.Actor
{
	public class DestructibleActor : Actor
	{
		private Destructible.Destructible _destructible;

		public event Action<DestructibleActor, IWeapon, DamageDescription, Hitable> destructedEvent;

		public Destructible.Destructible destructible
		{
			get
			{
				// ReferenceEquals skips Unity's overloaded null test, so the lookup repeats only
				// while the field holds no object at all.
				if (ReferenceEquals(_destructible, null))
				{
					_destructible = GetComponent<Destructible.Destructible>();
				}
				return _destructible;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (destructible != null)
			{
				destructible.destructedEvent += OnDestructibleDestructed;
			}
		}

		private void OnDestructibleDestructed(Destructible.Destructible sender, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			ReadyToDestruct(weapon, damage, hitable);
		}

		public virtual void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Destruct(weapon, damage, hitable);
		}

		public virtual void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			destructedEvent.InvokeEvent(this, weapon, damage, hitable);
		}
	}
}
