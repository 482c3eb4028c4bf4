/*
 * Turns a prepared ragdoll copy into a corpse that matches a dying actor's pose, takes the killing
 * impulse, and hides itself after LifeTime seconds. PrepareRagdoll must run first to map the
 * source actor's bones by name and cache this object's bones and rigidbodies. Init then copies
 * local transforms across, makes the bodies physical, pushes them and starts the disappearance
 * timer. Appearance and disappearance are announced through the game messenger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class CorpseActor : MonoBehaviour
	{
		public float LifeTime = 10f;

		public event Action Disappearing;

		private readonly Dictionary<string, Transform> _sourceBones = new Dictionary<string, Transform>();
		private Transform[] _bones;
		private Rigidbody[] _bodies;

		public void PrepareRagdoll(Zenmetor.Actor.Actor actor)
		{
			_sourceBones.Clear();
			foreach (var bone in actor.GetComponentsInChildren<Transform>(true))
			{
				// Only the first bone of each name is kept, so duplicate names map to the first
				// one found.
				if (!_sourceBones.ContainsKey(bone.name))
				{
					_sourceBones.Add(bone.name, bone);
				}
			}
			_bones = GetComponentsInChildren<Transform>(true);
			_bodies = GetComponentsInChildren<Rigidbody>(true);
		}

		public void Init(Zenmetor.Actor.DestructibleActor actor, Hitable hitable, DamageDescription damage, IWeapon weapon)
		{
			// Drops listeners from an earlier use, since the object is deactivated rather than
			// destroyed.
			Disappearing = null;
			transform.position = actor.transform.position;
			transform.rotation = actor.transform.rotation;
			transform.localScale = actor.transform.localScale;

			Transform source;
			foreach (var bone in _bones)
			{
				if (bone != transform && _sourceBones.TryGetValue(bone.name, out source))
				{
					bone.localPosition = source.localPosition;
					bone.localRotation = source.localRotation;
				}
			}

			foreach (var body in _bodies)
			{
				body.isKinematic = false;
			}

			ApplyImpact(hitable, damage);

			// Stops a pending disappearance from an earlier Init so the timer starts over.
			StopAllCoroutines();
			StartCoroutine(Disappear());
			GameMessenger.Get<MessageUnitCorpseChanged>().Send(gameObject, MessageUnitCorpseChanged.CorpseState.Appeared);
		}

		private void ApplyImpact(Hitable hitable, DamageDescription damage)
		{
			var projectile = damage as ProjectileDamageDescription;
			var explosive = damage as ExplosiveDamageDescription;
			// A projectile pushes only the body named like the hit part, along the impact
			// direction scaled by physical strength; an explosion pushes every body away from its
			// source, scaled by damage.
			foreach (var body in _bodies)
			{
				if (projectile != null && hitable != null && body.name == hitable.name)
				{
					body.AddForce(projectile.ImpactDirection.normalized * projectile.PhysicalStrength, ForceMode.Impulse);
				}
				else if (explosive != null)
				{
					body.AddForce((body.transform.position - explosive.sourcePosition).normalized * explosive.damage, ForceMode.Impulse);
				}
			}
		}

		private IEnumerator Disappear()
		{
			yield return new WaitForSeconds(LifeTime);
			Disappearing.InvokeEvent();
			GameMessenger.Get<MessageUnitCorpseChanged>().Send(gameObject, MessageUnitCorpseChanged.CorpseState.Disappeared);
			gameObject.SetActive(false);
		}
	}
}
