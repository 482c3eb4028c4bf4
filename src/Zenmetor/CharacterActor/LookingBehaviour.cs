using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.CharacterActor
{
	public class LookingBehaviour : Zenmetor.Actor.Actor.Behaviour, ILookingBehaviour
	{
		private int _lookingRequests;

		protected bool isInitialized { get; private set; }

		public Quaternion lookOrientation { get; set; }

		public Vector3 lookDirection
		{
			get { return lookOrientation * Vector3.forward; }
		}

		public bool isLookingRequired
		{
			get { return _lookingRequests > 0; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			lookOrientation = actor.transform.rotation;
			isInitialized = true;
		}

		public override void Cleanup()
		{
			_lookingRequests = 0;
			isInitialized = false;
			base.Cleanup();
		}

		public void RequireLooking()
		{
			_lookingRequests++;
		}

		public void UnrequireLooking()
		{
			if (_lookingRequests > 0)
			{
				_lookingRequests--;
			}
		}
	}
}
