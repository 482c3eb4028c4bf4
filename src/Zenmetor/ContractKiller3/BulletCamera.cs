/*
 * Plays a slow-motion final shot in which the camera follows a bullet from the player's weapon to
 * the target. StartSequence builds a bullet object carrying the weapon's effects and a camera
 * dummy parented to it, drops the time scale to a tenth, and runs a cutscene that waits for
 * arrival, calls Hit and then holds for a real-time second. OnUpdate moves the bullet with the
 * real-time delta, so the flight speed ignores the slowed time scale. Init must be called before
 * StartSequence to supply the target and the hit callback.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class BulletCamera : FinalSequence
	{
		private const float BULLET_SPEED = 30f;
		private const float SLOW_MOTION_SCALE = 0.1f;
		private const float DELAY_AFTER_HIT = 1f;
		private static readonly Vector3 CAMERA_OFFSET = new Vector3(0f, 0.05f, -0.6f);

		private Hitable _target;
		private Action _onHit;
		private GameObject _bullet;
		private Vector3 _from;
		private Vector3 _to;
		private float _travelled;
		private bool _arrived;

		public static BulletCamera Create()
		{
			return GameplayController.PlayerController.gameObject.AddComponent<BulletCamera>();
		}

		public void Init(Hitable hitable, Action onDeath)
		{
			_target = hitable;
			_onHit = onDeath;
		}

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
			GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);

			PlayerWeapon weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
			weapon.StopFiring();
			Transform camera = GameplayController.PlayerController.PlayerCameraController.Camera.transform;
			// Starts at the weapon's bullet dummy when it has one, otherwise at the camera; with
			// no target it aims one unit along the camera's forward.
			_from = weapon.bulletDummyTransform != null ? weapon.bulletDummyTransform.position : camera.position;
			_to = _target != null ? _target.transform.position : _from + camera.forward;
			_travelled = 0f;
			_arrived = false;

			_bullet = new GameObject("BulletCamera");
			_bullet.transform.position = _from;
			_bullet.transform.rotation = Quaternion.LookRotation(_to - _from);
			AttachEffect(weapon.bulletCameraProjectileEffect);
			AttachEffect(weapon.bulletCameraTrailEffect);

			GameObject cameraDummy = new GameObject("BulletCameraDummy");
			cameraDummy.transform.parent = _bullet.transform;
			cameraDummy.transform.localPosition = CAMERA_OFFSET;
			cameraDummy.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

			// Clears the time scale stack before pushing the slow-motion scale.
			Env.playTime.ResetTimeScale();
			Env.playTime.PushTimeScale(SLOW_MOTION_SCALE);

			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			_cutscene.cameraController.SetCameraDummy(cameraDummy.transform, null);
			_cutscene.cameraController.SetDummyCamera();
			// The end callback calls Hit again; Hit clears _onHit before invoking it, so the hit
			// callback fires once even when the sequence is skipped before arrival.
			_cutscene.StartSequence(new GameAction[] {
				new ActionTrigger(() => _arrived),
				new ActionCall(Hit),
				new ActionDelayRealtimeSec(DELAY_AFTER_HIT)
			}, skipped =>
			{
				Hit();
				if (_bullet != null)
				{
					Destroy(_bullet);
					_bullet = null;
				}
				FinishSequence(skipped);
			});
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if (_arrived || _bullet == null)
			{
				return;
			}
			// Example: 15 units at 30 units per second take half a real second whatever the 0.1
			// time scale. A zero distance snaps to the target and counts as arrived at once.
			float distance = Vector3.Distance(_from, _to);
			_travelled = Mathf.Min(_travelled + BULLET_SPEED * Env.realTime.Delta, distance);
			_bullet.transform.position = distance > 0f ? Vector3.Lerp(_from, _to, _travelled / distance) : _to;
			_arrived = _travelled >= distance;
		}

		private void AttachEffect(GameObject prefab)
		{
			if (prefab != null)
			{
				Utils.Instantiate(prefab).PlaceUnder(_bullet.transform);
			}
		}

		/// <summary>
		/// Marks arrival so OnUpdate stops moving the bullet, then invokes the hit callback and
		/// forgets it.
		/// </summary>
		private void Hit()
		{
			_arrived = true;
			Action onHit = _onHit;
			_onHit = null;
			onHit.InvokeEvent();
		}
	}
}
