/*
 * Stores the movement speed and copies it into the animator's "speed" float whenever an Animator
 * was found at Init.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.CharacterActor
{
	public class CharacterMotionBehaviour : Zenmetor.Actor.Actor.Behaviour, IMotionBehaviour
	{
		private static readonly int SPEED_PARAM_ID = Animator.StringToHash("speed");

		private float _moveSpeed;
		private Animator _animator;

		public float moveSpeed
		{
			get { return _moveSpeed; }
			// A value set before Init or after Cleanup is only stored and is not pushed to the
			// animator later.
			set
			{
				_moveSpeed = value;
				if (_animator != null)
				{
					_animator.SetFloat(SPEED_PARAM_ID, value);
				}
			}
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_animator = actor.GetComponentInChildren<Animator>();
		}

		public override void Cleanup()
		{
			_animator = null;
			base.Cleanup();
		}
	}
}
