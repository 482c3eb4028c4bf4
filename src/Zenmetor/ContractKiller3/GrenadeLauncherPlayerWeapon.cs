/*
 * Implements a launcher that throws a physical projectile and shows a ballistic trajectory
 * preview. MakeShot creates the throwable from the descriptor path, places it at the firing dummy,
 * throws it, then spends a round through OccureShot. When the throwable reports
 * ReachedDestinationEvent, OnCollision damages units near it in the owner's current room and
 * explosive actors within the radius, plays the explosion sound and broadcasts it. LateUpdate
 * recomputes the preview each frame. View-change, weapon-change and final-sequence messages set
 * _canShowTrajectory and decide when the preview is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeLauncherPlayerWeapon : PlayerWeapon,
        Message.ISubscriber, 
        MessageFinalSequence.ISubscriber,
        MessagePlayerWeaponChangeFinished.ISubscriber,
        MessagePlayerWeaponChangeStarted.ISubscriber,
        MessageViewChangeFinished.ISubscriber,
        MessageViewChangeStarted.ISubscriber
    {
        private const string TRAJECTORY_PREFAB_NAME = "BallisticTrajectoryOrientedLine";

        private BallisticTrajectory _trajectory;
        /// <summary>
        /// True only in first-person view; switching to this weapon shows the preview only while it
        /// is set.
        /// </summary>
        private bool _canShowTrajectory = false;
        private Zenmetor.SoundManager.ISoundEffect _explosionSound;

        public string explosion_sound_id { get; private set; }
        public float explosion_radius { get; private set; }

        public string throwing_object_path { get; private set; }
        public float throwing_object_lifetime { get; private set; }
        public float throw_strength { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            _trajectory = BallisticTrajectory.Load(TRAJECTORY_PREFAB_NAME);

            // All five subscriptions are removed again in OnDestroy.
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
        }

        protected void LateUpdate()
        {
            // Runs after Update, so it uses this frame's camera; the launch velocity is camera
            // forward × throw_strength. It also runs while the preview is hidden.
            _trajectory.UpdateTrajectory(bulletDummyTransform.position, Camera.main.transform.forward*throw_strength);
        }

        public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            base.SetDescriptor(descriptor);

            explosion_sound_id = descriptor.explosion_sound_id;

            // Without an id there is no explosion sound.
            if (!string.IsNullOrEmpty(explosion_sound_id))
            {
                _explosionSound =
                    Zenmetor.SoundManager.SoundManager.Instance.GetEffect(explosion_sound_id);
            }

            explosion_radius = descriptor.explosion_radius;

            throwing_object_path = descriptor.throwing_object_path;
            throwing_object_lifetime = descriptor.throwing_object_lifetime;
            throw_strength =descriptor.throw_strength;
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            ThrowableObject throwable = ThrowableObject.Create(throwing_object_path);
            // Each throwable is wired to OnCollision separately, so each one explodes on its own.
            throwable.ReachedDestinationEvent += OnCollision;
            // Attaching and then detaching snaps the throwable to the dummy's pose before it is
            // released.
            throwable.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
            throwable.Detach();
            throwable.Throw(dir, null, throw_strength, throwing_object_lifetime);

            OccureShot();

            if (CanPlayMuzzleEffect() && muzzleEffect != null)
                muzzleEffect.Play(visualPosition, dir, 1.0f);
        }
        
        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// The preview is hidden along with the weapon; Show leaves it to the view and
        /// weapon-change handlers.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            _trajectory.Hide();
        }

        public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
        {
        }

        public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
        {
            if (weapon == this && _canShowTrajectory)
                _trajectory.Show();
            else
                _trajectory.Hide();
        }

        public override void OnViewChangeStarted(ViewType viewType)
        {
            base.OnViewChangeStarted(viewType);

            // Leaving first person hides the preview as soon as the change starts.
            if (viewType != ViewType.FirstPerson)
                _trajectory.Hide();

            _canShowTrajectory = viewType == ViewType.FirstPerson;
        }

        public override void OnViewChangeFinished(ViewType viewType)
        {
            base.OnViewChangeFinished(viewType);

            // Showing also requires this to be the current weapon, since other weapons receive the
            // same view message.
            if (viewType == ViewType.FirstPerson && GameplayController.PlayerController.WeaponController.CurrentWeapon == this)
                _trajectory.Show();

            _canShowTrajectory = viewType == ViewType.FirstPerson;
        }

        private void OnCollision(ThrowableObject throwable)
        {
            // The owner must be a Unit in a room. Each unit in range takes damage at distance 0
            // from its own position.
            List<Unit> shuovs = (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetUnitsInRadius(throwable.transform.position, explosion_radius);
            foreach (Unit a in shuovs)
            {
                Damage(a.destructible, 0, a.transform.position);
            }

            // A radius of 0 or less skips the explosive-actor search.
            if (explosion_radius > 0.0f)
            {
                GameObject[] playerObjs = Utils.GetObjectsInRadius(explosion_radius, throwable.transform.position);

                if (playerObjs.Length > 0)
                {
                    // Maps each object to its Hitable, then to an ExplosiveActor on that Hitable's
                    // destructible; objects missing either are dropped.
                    ExplosiveActor[] reactActors =
                        playerObjs
                            .Select(obj => obj.transform.GetComponent<Zenmetor.Destructible.Hitable>())
                            .Where(actor => actor != null)
                            .Select(actor => actor.destructible.transform.GetComponent<ExplosiveActor>())
                            .Where(actor => actor != null)
                            .ToArray();

                    foreach (ExplosiveActor reactActor in reactActors)
                    {
                        // Each explosive actor found takes the weapon's full _damage, whatever its
                        // distance.
                        reactActor.destructible.ReceiveDamage(this, _damage, reactActor.destructible);
                    }
                }
            }

            if (_explosionSound != null)
                _explosionSound.Play(throwable.transform.position);

            GameMessenger.Get<MessageExplosionOccured>().Send();
        }

        /// <summary>
        /// Any final-sequence message type hides the preview and blocks showing it on a weapon
        /// switch.
        /// </summary>
        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            _canShowTrajectory = false;
            _trajectory.Hide();
        }
    }
}
