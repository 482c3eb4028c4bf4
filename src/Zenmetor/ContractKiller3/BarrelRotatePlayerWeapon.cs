/*
 * Implements a rapid-fire weapon whose firing is gated by a spinning barrel. SetShootingState and
 * UpdateBarrelRotate schedule barrel Start and Stop states with the descriptor's delays, and
 * CheckShotAbility and CheckPossibilityForStartShot also check the barrel's state. Heat builds
 * only while the barrel is shooting and cools otherwise; overheating makes UpdateBarrelRotate stop
 * the barrel until it cools fully. The per-shot sound is replaced by one instance that Update
 * plays while the barrel shoots and stops otherwise. A pause message stops shooting and the barrel
 * sound.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BarrelRotatePlayerWeapon : PlayerWeapon, Message.ISubscriber, MessagePauseStarted.ISubscriber
    {
        public float rotate_speed_in_shooting { get; set; }
        public float delay_before_start_shooting { get; private set; }
        public float delay_after_stop_shooting { get; private set; }

        public WeaponBarrelRotate barrelRotate;
        /// <summary>
        /// Makes Play run once per shooting spell; it is cleared when the barrel stops shooting.
        /// </summary>
        private bool _soundTriggered = false;

        public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            base.SetDescriptor(descriptor);

            if (barrelRotate != null)
            {
                barrelRotate.SetMaxRotateSpeed(descriptor.rotate_speed_in_shooting);
            }
            
            delay_before_start_shooting = descriptor.delay_before_start_shooting;
            delay_after_stop_shooting = descriptor.delay_after_stop_shooting;
        }

        protected override void Update()
        {
            base.Update();

            UpdateBarrelRotate();

            // Stops the loop sound every frame the barrel is idle, which also re-arms it for the
            // next spell.
            if (!barrelRotate.isShooting)
            {
                if (_shootSoundInstance != null)
                {
                    _shootSoundInstance.Stop();
                    _soundTriggered = false;
                }
            }
            else if (_shootSoundInstance != null && !_soundTriggered)
            {
                _soundTriggered = true;
                _shootSoundInstance.Play();
            }
        }

        protected override void PlayShootSound() { }

        private void UpdateBarrelRotate()
        {
            // Overheated while firing: stop after the stop delay. Cooled, trigger still held and
            // barrel idle: restart after the start delay.
            if (_isOverheated && _isShootingStarted && barrelRotate.isShooting)
            {
                if (barrelRotate != null)
                {
                    barrelRotate.SetNextState(WeaponBarrelRotate.State.Stop, delay_after_stop_shooting);
                }
            }
            else if (!barrelRotate.isShooting && !_isOverheated && _isShootingStarted)
            {
                if (barrelRotate != null)
                {
                    barrelRotate.SetNextState(WeaponBarrelRotate.State.Start, delay_before_start_shooting);
                }
            }

            // UpdateHeat measures elapsed time from this same field, so both methods reset it.
            _lastUpdateTime = Time.timeSinceLevelLoad;
        }

        /// <summary>
        /// Heat rises 1 per second while firing and falls at overheat_time/cooling_time per second.
        /// With 3 and 6 it falls at 0.5/s, so a full heat clears in 6 s. The overheated flag clears
        /// only at zero heat. An overheat_time of 0 or less disables heat.
        /// </summary>
        protected override void UpdateHeat()
        {
            if (overheat_time <= 0f)
                return;

            float deltaTime = Time.timeSinceLevelLoad - _lastUpdateTime;

            if (!_isOverheated && _isShootingStarted && barrelRotate.isShooting)
            {
                _currentHeatTime += deltaTime;
                if (_currentHeatTime > overheat_time)
                {
                    _currentHeatTime = overheat_time;
                    _isOverheated = true;
                }
            }
            else
            {
                _currentHeatTime -= deltaTime*(overheat_time/cooling_time);
                if (_currentHeatTime < 0.0f)
                {
                    _currentHeatTime = 0.0f;
                    _isOverheated = false;
                }
            }

            _lastUpdateTime = Time.timeSinceLevelLoad;
        }

        /// <summary>
        /// Spin-up and spin-down go through scheduled barrel states, so firing begins only once the
        /// barrel reports isShooting.
        /// </summary>
        public override void SetShootingState(bool shooting)
        {
            base.SetShootingState(shooting);

            if (shooting)
            {
                if (barrelRotate != null)
                {
                    barrelRotate.SetNextState(WeaponBarrelRotate.State.Start, delay_before_start_shooting);
                }
            }
            else
            {
                if (barrelRotate != null)
                {
                    barrelRotate.SetNextState(WeaponBarrelRotate.State.Stop, delay_after_stop_shooting);
                }
            }
        }

        /// <summary>
        /// A shot can start only when both the base rules and the barrel allow it.
        /// </summary>
        public override bool CheckPossibilityForStartShot()
        {
            return base.CheckPossibilityForStartShot() && barrelRotate.isCanStart;
        }

        /// <summary>
        /// Releases the trigger and silences the barrel while the game is paused.
        /// </summary>
        public void OnPauseStarted()
        {
            SetShootingState(false);
            barrelRotate.StopSound();
        }

        protected override void Awake()
        {
            base.Awake();
            // Paired with the Unsubscribe in OnDestroy.
            GameMessenger.Get<MessagePauseStarted>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessagePauseStarted>().Unsubscribe(this);
            base.OnDestroy();
        }

        /// <summary>
        /// The barrel must be spinning in its shooting state, on top of having ammo.
        /// </summary>
        public override bool CheckShotAbility()
        {
            return base.CheckShotAbility() && barrelRotate.isShooting;
        }

        /// <summary>
        /// Stops the barrel with no delay, unlike SetShootingState(false).
        /// </summary>
        public override void StopFiring()
        {
            if (_shootSoundInstance != null)
                _shootSoundInstance.Stop();

            barrelRotate.SetNextState(WeaponBarrelRotate.State.Stop, 0f);
        } 
    }
}
