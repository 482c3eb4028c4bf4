/*
 * Warns the player about incoming rockets. Rocketeers that are aiming are low threats, stored as
 * their target points, and missiles in flight are high threats, stored as rays. Both are keyed by
 * the sender object and kept up to date by messenger events. Each frame Update compares the player
 * position against DangerRadius and turns on at most one of the two widgets, and a high threat
 * takes precedence. Subscriptions are made in Start and removed on destroy.
 */
using Zenmetor.Actor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DangerIndicator : MonoBehaviour, MessageMissileStartedFlight.ISubscriber, MessageMissileFinishedFlight.ISubscriber,
		MessageRocketeerAimingStarted.ISubscriber, MessageRocketeerAimingFinished.ISubscriber
	{
		public UIWidget LowDangerIndicator;
		public UIWidget HighDangerIndicator;

		public float DangerRadius = 2f;

		/// <summary>
		/// A second start event from the same sender overwrites its entry, and a finish event
		/// removes it.
		/// </summary>
		private Dictionary<object, Vector3> _lowThreats = new Dictionary<object, Vector3>();
		private Dictionary<object, Ray> _highThreats = new Dictionary<object, Ray>();

		private void Start()
		{
			GameMessenger.Get<MessageRocketeerAimingStarted>().Subscribe(this);
			GameMessenger.Get<MessageRocketeerAimingFinished>().Subscribe(this);
			GameMessenger.Get<MessageMissileStartedFlight>().Subscribe(this);
			GameMessenger.Get<MessageMissileFinishedFlight>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void Update()
		{
			// Without a player the widgets keep whatever state they last had.
			if (!GameplayController.Present || GameplayController.PlayerController == null || GameplayController.PlayerController.Protagonist == null)
			{
				return;
			}

			var playerPosition = GameplayController.PlayerController.Protagonist.transform.position;
			// A missile counts when the player is near the ray's whole line, not only the part
			// ahead of its origin.
			if (_highThreats.Any(threat => SqrDistanceBetween(threat.Value, playerPosition) <= DangerRadius * DangerRadius))
			{
				LowDangerIndicator.gameObject.SetActive(false);
				HighDangerIndicator.gameObject.SetActive(true);
				return;
			}
			
			// A low threat compares the player with the aimed point itself.
			if (_lowThreats.Any(threat => (threat.Value - playerPosition).sqrMagnitude <= DangerRadius * DangerRadius))
			{
				LowDangerIndicator.gameObject.SetActive(true);
				HighDangerIndicator.gameObject.SetActive(false);
				return;
			}
			
			LowDangerIndicator.gameObject.SetActive(false);
			HighDangerIndicator.gameObject.SetActive(false);
		}

		public void OnMissileStartedFlight(object missile, Ray ray)
		{
			_highThreats[missile] = ray;
		}

		public void OnMissileFinishedFlight(object missile)
		{
			_highThreats.Remove(missile);
		}

		public void OnRocketeerAimingStarted(object rocketeer, Vector3 point)
		{
			_lowThreats[rocketeer] = point;
		}

		public void OnRocketeerAimingFinished(object rocketeer)
		{
			_lowThreats.Remove(rocketeer);
		}

		private float SqrDistanceBetween(Ray ray, Vector3 point)
		{
			// The cross product's squared length is the squared distance from the point to the
			// line, because the direction has unit length. For example, origin (0,0,0), direction
			// (1,0,0) and point (5,2,0) give 4, a distance of 2.
			return Vector3.Cross(ray.origin - point, ray.direction).sqrMagnitude;
		}
	}
}
