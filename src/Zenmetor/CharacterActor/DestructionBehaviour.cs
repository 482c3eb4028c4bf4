/*
 * Base class for reactions to an actor's destruction: Init subscribes Destructed to
 * destructedEvent when the actor is a DestructibleActor, and Cleanup removes that subscription.
 */
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.CharacterActor
{
	public abstract class DestructionBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private DestructibleActor _destructibleActor;

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_destructibleActor = actor as DestructibleActor;
			// Actors of other types are accepted silently, and Destructed is never called for
			// them.
			if (_destructibleActor != null)
			{
				_destructibleActor.destructedEvent += Destructed;
			}
		}

		public override void Cleanup()
		{
			if (_destructibleActor != null)
			{
				_destructibleActor.destructedEvent -= Destructed;
				_destructibleActor = null;
			}
			base.Cleanup();
		}

		protected abstract void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable);
	}
}
