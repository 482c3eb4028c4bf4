/*
 * Tracks a crouching flag and calls the StartCrouching or StopCrouching hooks, which are empty
 * here, only when the value actually changes.
 */
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	public class CrouchingBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		private bool _isCrouching;

		protected bool isInitialized { get; private set; }
		protected Animator _animator;
		protected AnimationBehaviour _animationBehaviour;

		public bool isCrouching
		{
			get { return _isCrouching; }
			set
			{
				if (_isCrouching == value)
				{
					return;
				}
				_isCrouching = value;
				if (value)
				{
					StartCrouching();
				}
				else
				{
					StopCrouching();
				}
			}
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			Assertion.Check(actor is ICharacterAnimation);
			// The actor must implement ICharacterAnimation. The Animator is copied once, so the
			// AnimationBehaviour's own Init must already have run for _animator to be non-null.
			_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
			_animator = _animationBehaviour.animator;
			isInitialized = true;
		}

		public override void Cleanup()
		{
			_animator = null;
			_animationBehaviour = null;
			isInitialized = false;
			base.Cleanup();
		}

		protected virtual void StartCrouching()
		{
		}

		protected virtual void StopCrouching()
		{
		}
	}
}
