/*
 * Sets the hit_reaction animator trigger each time the actor's Destructible raises its
 * receive-damage event, but only between StartCheckReaction and StopCheckReaction. Init takes the
 * animation behaviour and the Destructible from the actor. The _checking flag keeps the handler
 * subscribed at most once.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class PlayerReactionBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private static readonly int HIT_REACTION_TRIGGER = Animator.StringToHash("hit_reaction");

		private AnimationBehaviour _animationBehaviour;
		private Destructible.Destructible _destructible;
		private bool _checking;

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			Assertion.Check(actor is ICharacterAnimation && actor is DestructibleActor);
			_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
			_destructible = (actor as DestructibleActor).destructible;
		}

		public override void Cleanup()
		{
			// Runs before the fields are cleared, because StopCheckReaction needs _destructible in
			// order to unsubscribe.
			StopCheckReaction();
			_animationBehaviour = null;
			_destructible = null;
			base.Cleanup();
		}

		public void StartCheckReaction()
		{
			// Repeated calls do nothing while already checking, which avoids a double
			// subscription.
			if (!_checking && _destructible != null)
			{
				_destructible.receiveDamageEvent += OnReceiveDamage;
				_checking = true;
			}
		}

		public void StopCheckReaction()
		{
			if (_checking)
			{
				_destructible.receiveDamageEvent -= OnReceiveDamage;
				_checking = false;
			}
		}

		private void OnReceiveDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (_animationBehaviour.animator != null)
			{
				_animationBehaviour.animator.SetTrigger(HIT_REACTION_TRIGGER);
			}
		}
	}
}
