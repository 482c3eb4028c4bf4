/*
 * A particle effect whose playback speed is scaled so that its EffectLength-second animation fits
 * a requested duration.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargingEffect : WeaponSimpleVisualEffect
    {
        public float EffectLength   = 5;
        
        private float _playbackSpeed= 1;
        
        public void SetupRequiredLength(float length)
        {
        	// For example, an EffectLength of 5 and a length of 2 give a speed of 2.5; a length of
        	// 0 gives infinity.
        	_playbackSpeed = EffectLength / length;
        }
        
        public override void Stop()
        {
        	foreach (ParticleSystem ps in _particleSystems)
        	{
        		if (ps.isPlaying)
        		{
        			// Clearing removes particles already emitted, so the effect vanishes at once
        			// rather than fading out.
        			ps.Clear();
        			ps.Stop();
        		}
        	}
        }

        public override void Play()
        {
        	foreach (ParticleSystem ps in _particleSystems)
        	{
		        if (!ps.isPlaying)
        		{
        			ps.Play();
					// Speed is applied only when a system starts, so SetupRequiredLength takes
					// effect on the next Play.
					ps.playbackSpeed = _playbackSpeed;
        		}
        	}
        }
	}
}
