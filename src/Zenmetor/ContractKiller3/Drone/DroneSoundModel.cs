/*
 * Plays the drone's activation, idle, move, shot and death sounds, using effect ids read from its
 * DroneRef. When no SoundManager instance exists at construction, every effect stays null and each
 * method returns at once. Idle and move sounds become the current effect, whose position Update
 * refreshes from Position each frame. Activation and death sounds take Position once when they
 * start, and shots play a shared effect at Position.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
    /// <summary>
    /// Sound model of the drone 
    /// </summary>
    public class DroneSoundModel : System.IDisposable, IDroneSoundModel
    {    

        // sound model ids
        private string _activateSoundId = string.Empty;
        private string _idleSoundId = string.Empty;
        private string _moveSoundId = string.Empty;
        private string _shootSoundId = string.Empty;
        private string _deathSoundId = string.Empty;

        // sound effect instances
        private ISoundEffectInstance _activateEffectInstance;
        private ISoundEffectInstance _idleEffectInstance;
        private ISoundEffectInstance _moveEffectInstance;
        private ISoundEffect _shootEffect;
        private ISoundEffectInstance _deathSoundEffectInstance;

        private ISoundEffectInstance _currentPlayingEffect;

        public Vector3 Position { get; set; }    

        public DroneSoundModel(DroneRef droneRef)
        {
            // Load all drone's ids from DroneRef
            _idleSoundId = droneRef.idle_sound_id;
            _activateSoundId = droneRef.activate_sound_id;
            _moveSoundId = droneRef.move_sound_id;
            _shootSoundId = droneRef.shoot_sound_id;
            _deathSoundId = droneRef.death_sound_id;

            // Create sound effect instances
            if (SoundManager.SoundManager.Instance != null)
            {
                _activateEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_activateSoundId);
                _idleEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_idleSoundId);
                _moveEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_moveSoundId);
                // Shots use a shared effect played per shot instead of an owned instance.
                _shootEffect = SoundManager.SoundManager.Instance.GetEffect(_shootSoundId);
                _deathSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_deathSoundId);
            }
        }


        public void Activate()
        {
            if (_activateEffectInstance == null) return;
            // drone activation sound effect
            _activateEffectInstance.position = Position;
            // Takes the position once at start; Update does not move it afterwards.
            _activateEffectInstance.Play();     
        }


        /// <summary>
        ///  Start drone idle sound
        /// </summary>
        public void StartIdle()
        {
            if (_idleEffectInstance == null) return;
            // Becomes the effect that Update keeps at Position.
            _currentPlayingEffect = _idleEffectInstance;
            _idleEffectInstance.Play();
        }


        /// <summary>
        /// Stop drone idle sound
        /// </summary>
        public void StopIdle()
        {
            if (_idleEffectInstance == null) return;
            // Stopping leaves it as the current effect, so Update still moves it.
            _idleEffectInstance.Stop();          
        }


        /// <summary>
        /// Start drone moving sound
        /// </summary>
        public void StartMove()
        {          
            if (_moveEffectInstance == null) return;
            _currentPlayingEffect = _moveEffectInstance;
            _moveEffectInstance.Play();
        }


        /// <summary>
        /// Stop drone moving sound
        /// </summary>
        public void StopMove()
        {
            if (_moveEffectInstance == null) return;
            _moveEffectInstance.Stop();       
        }


        /// <summary>
        /// Play drone shot sound
        /// </summary>
        public void Shoot()
        {
            if (_shootEffect == null) return;
            // Each shot plays at the Position current at that moment.
            _shootEffect.Play(Position);
        }

   
        /// <summary>
        /// Drone die
        /// </summary>
        public void Die()
        {
            if (_deathSoundEffectInstance == null) return;
            _deathSoundEffectInstance.position = Position;
            _deathSoundEffectInstance.Play();        
        }

        public void Dispose()
        {
            // Effects exist only when a SoundManager was present at construction, and this check
            // uses the idle instance for that.
            if (_idleEffectInstance == null) return;
            _idleEffectInstance.Dispose();
            _moveEffectInstance.Dispose();      
            _shootEffect.Dispose();
            _deathSoundEffectInstance.Dispose();
            _activateEffectInstance.Dispose();
        }

        public void Update()
        {
            if (_currentPlayingEffect == null) return;
            // Called from the drone's Update so a looping idle or move sound follows the drone.
            _currentPlayingEffect.position = Position;
        }
    }
}
