/*
 * Holds a look orientation, starting from the actor's rotation at Init, and derives the look
 * direction by rotating the forward axis.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.CharacterActor
{
	public class LookingBehaviour : Zenmetor.Actor.Actor.Behaviour, ILookingBehaviour
	{
		protected bool isInitialized { get; private set; }

		public Quaternion lookOrientation { get; set; }

		public Vector3 lookDirection
		{
			// With an identity orientation this is (0, 0, 1), world forward.
			get { return lookOrientation * Vector3.forward; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			lookOrientation = actor.transform.rotation;
			isInitialized = true;
		}

		public override void Cleanup()
		{
			isInitialized = false;
			base.Cleanup();
		}

		public void RequireLooking()
		{
		}

		public void UnrequireLooking()
		{
		}
	}
}
