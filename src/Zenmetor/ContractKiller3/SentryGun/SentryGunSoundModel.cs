/*
 * Plays a sentry gun's sounds: activation, turning, spin-up, steady spin, spin-down and death. The
 * constructor reads six sound ids from the sentry-gun record and fetches one effect instance per
 * id from the sound manager. Each play method first copies Position into its instance and then
 * calls Play, so Position must be set before a sound is started. If the manager is missing at
 * construction, no instance is ever fetched, and every method, Dispose included, returns without
 * doing anything.
 */
using System;
using UnityEngine;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
    public class SentryGunSoundModel: IDisposable, ISentryGunSoundModel
    {
	    private string _activateSoundId = string.Empty;
	    private string _turningSoundId = string.Empty;
	    private string _spinUpSoundId = string.Empty;
	    private string _spinSteadySoundId = string.Empty;
	    private string _spinDownSoundId = string.Empty;
	    private string _deathSoundId = string.Empty;

	    private ISoundEffectInstance _activateSoundEffectInstance;
	    private ISoundEffectInstance _turningSoundEffectInstance;
	    private ISoundEffectInstance _spinUpSoundEffectinstance;
	    private ISoundEffectInstance _spinSteadySoundEffectInstance;
	    private ISoundEffectInstance _spinDownSoundEffectInstance;
	    private ISoundEffectInstance _deathSoundEffectInstance;

        public SentryGunSoundModel(SentryGunRef sgRef)
        {
        	_activateSoundId = sgRef.activate_sound_id;
    	    _turningSoundId = sgRef.rotation_sound_id;
    	    _spinUpSoundId = sgRef.spinup_start_sound_id;
    	    _spinSteadySoundId = sgRef.spinup_loop_sound_id;
    	    _spinDownSoundId = sgRef.spinup_end_sound_id;
    	    _deathSoundId = sgRef.death_sound_id;

	        // Instances are fetched only here, so a model built before the sound manager exists
	        // stays silent for its whole life.
	        if (SoundManager.SoundManager.Instance != null)
	        {
		        _activateSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_activateSoundId);
		        _turningSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_turningSoundId);
		        _spinUpSoundEffectinstance = SoundManager.SoundManager.Instance.GetEffectInstance(_spinUpSoundId);
		        _spinSteadySoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_spinSteadySoundId);
		        _spinDownSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_spinDownSoundId);
		        _deathSoundEffectInstance = SoundManager.SoundManager.Instance.GetEffectInstance(_deathSoundId);
	        }
        }

    	#region ISentryGunSoundModel implementation     
    	/// <summary>
    	/// This class copies the position into an instance only when a sound starts; later changes
    	/// are not passed on to sounds already playing.
    	/// </summary>
    	public Vector3 Position { get; set; }

        public void Activate()
        {            
	        if (_activateSoundEffectInstance == null) return;
	        _activateSoundEffectInstance.position = Position;
            _activateSoundEffectInstance.Play();
        }

        public void Deactivate()
        {
            
        }

        public void SpinUp()
        {
	        if (_spinUpSoundEffectinstance == null) return;
	        _spinUpSoundEffectinstance.position = Position;
            _spinUpSoundEffectinstance.Play();
        }

        public void SpinDown()
        {
	        if (_spinDownSoundEffectInstance == null) return;
	        _spinDownSoundEffectInstance.position = Position;
            _spinDownSoundEffectInstance.Play();
        }

        public void StartTurning()
        {
	        if (_turningSoundEffectInstance == null) return;
	        _turningSoundEffectInstance.position = Position;
	        _turningSoundEffectInstance.Play();
        }

        /// <summary>
        /// Turning and steady spin are the only sounds this class stops, each through the same
        /// instance that its start method played.
        /// </summary>
        public void EndTurning()
        {
	        if (_turningSoundEffectInstance == null) return;
	        _turningSoundEffectInstance.Stop();
        }

        public void Die()
        {
	        if (_deathSoundEffectInstance == null) return;
	        _deathSoundEffectInstance.position = Position;
	        _deathSoundEffectInstance.Play();
        }

        public void StartSteadySpin()
        {
	        if (_spinSteadySoundEffectInstance == null) return;
	        _spinSteadySoundEffectInstance.position = Position;
	        _spinSteadySoundEffectInstance.Play();
        }

        public void StopSteadySpin()
        {
	        if (_spinSteadySoundEffectInstance == null) return;
	        _spinSteadySoundEffectInstance.Stop();
        }

        public void Dispose()
        {
	        // The activate instance stands for all six, because the constructor assigns all six
	        // together or none of them.
	        if (_activateSoundEffectInstance == null) return;
	        _activateSoundEffectInstance.Dispose();
	        _turningSoundEffectInstance.Dispose();
	        _spinUpSoundEffectinstance.Dispose();
	        _spinSteadySoundEffectInstance.Dispose();
	        _spinDownSoundEffectInstance.Dispose();
	        _deathSoundEffectInstance.Dispose();
        }
    	#endregion
    }
}
