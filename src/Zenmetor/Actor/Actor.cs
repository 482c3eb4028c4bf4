/*
 * Base scene actor with a team and attachable behaviours. An UpdatableBehaviour bound by Init can
 * add itself to the actor's update queue. Actor.Update then calls Update on each queued behaviour,
 * and LateUpdateQue does the same for LateUpdate when a subclass calls it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	public class Actor : MonoBehaviour
	{
		public class Behaviour
		{
			public Actor actor { get; private set; }

			public virtual void Init(Actor actor)
			{
				this.actor = actor;
			}

			public virtual void Cleanup()
			{
				actor = null;
			}

			public virtual void OnUnitActivate()
			{
			}

			public virtual void OnUnitDeactivate()
			{
			}
		}

		public class UpdatableBehaviour : Behaviour
		{
			public virtual void Update()
			{
			}

			public virtual void LateUpdate()
			{
			}

			protected void AddToUpdateQue()
			{
				// Does nothing before Init or after Cleanup, and never queues the same behaviour
				// twice.
				if (actor != null && !actor._updateQue.Contains(this))
				{
					actor._updateQue.Add(this);
				}
			}

			protected void RemoveFromUpdateQue()
			{
				if (actor != null)
				{
					actor._updateQue.Remove(this);
				}
			}

			public override void Cleanup()
			{
				// Must run before base.Cleanup, because removal needs the actor reference that
				// base.Cleanup clears.
				RemoveFromUpdateQue();
				base.Cleanup();
			}
		}

		public Team team;

		private readonly List<UpdatableBehaviour> _updateQue = new List<UpdatableBehaviour>();

		public virtual Vector3 aimPoint
		{
			get { return transform.position; }
		}

		protected virtual void Awake()
		{
		}

		public virtual void Activate()
		{
		}

		public virtual void Deactivate()
		{
		}

		protected virtual void Update()
		{
			// Iterates a snapshot, so behaviours may add or remove themselves during the pass; one
			// removed earlier in the pass is skipped.
			foreach (var behaviour in _updateQue.ToArray())
			{
				if (_updateQue.Contains(behaviour))
				{
					behaviour.Update();
				}
			}
		}

		protected void LateUpdateQue()
		{
			foreach (var behaviour in _updateQue.ToArray())
			{
				if (_updateQue.Contains(behaviour))
				{
					behaviour.LateUpdate();
				}
			}
		}
	}
}
