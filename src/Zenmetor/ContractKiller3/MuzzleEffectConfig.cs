/*
 * Describes a muzzle flash as sub-effects, each emitting hand-placed particles through a shared
 * ParticleEmitter. Use binds the emitters through ParticleEffectManager and must come before Play,
 * Stop or SetLayer. Play writes each particle's position, velocity, rotation, size, lifetime and
 * alpha-scaled colour into the emitter's particle template and emits it. Particles go either along
 * forward or along per-sub-effect directions given in a left/down/forward frame, and one overload
 * adds inherited emitter velocity.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MuzzleEffectConfig : ScriptableObject 
    {
	    public SubEffect[] subEffects;

	    /// <summary>
	    /// Use sets this when any sub-effect has direction particles; only then does Play rebuild
	    /// _left and _down.
	    /// </summary>
	    private bool _hasDirectionParticles;
	    private Vector3 _left;
	    private Vector3 _down;

		/// <summary>
		/// Emitters are shared per prefab, so this moves every effect using the same prefab onto
		/// the layer.
		/// </summary>
		public void SetLayer(int layer)
		{
			for(var i = 0; i < subEffects.Length; ++i)
				subEffects[i].effect.gameObject.layer = layer;
		}
	    
	    public void Use()
	    {
			var subEffectCount = subEffects.Length;
			if (subEffectCount == 0)
				return;

		    // A bound first sub-effect is taken to mean all are bound, so repeat calls leave the
		    // emitters as they are.
		    var subEffect = subEffects[0];
			if (subEffect.effect != null)
				return;
		    
			var particleEffectManager = ParticleEffectManager.instance;

			_hasDirectionParticles = false;

		    int index = 0;
			do
			{
			    subEffect.effect = particleEffectManager.GetParticleEmitter(subEffect.effectPrefab);

				if (subEffect.directionParticles.Length != 0)
					_hasDirectionParticles = true;

				if (++index == subEffectCount)
					break;
				
				subEffect = subEffects[index];
		    } while (true);	    
	    }

	    /// <summary>
	    /// Clears all live particles of each bound emitter, including ones emitted by other effects
	    /// that share its prefab.
	    /// </summary>
	    public void Stop()
	    {
		    for (int ii = 0, subEffectsLength = subEffects.Length; ii != subEffectsLength; ++ii)
		    {
			    SubEffect subEffect = subEffects[ii];			
				
			    var pEmitter = subEffect.effect;
				
			    pEmitter.particleSystem.Clear();
		    }
	    }

		public void Play(Vector3 pos, Vector3 forward, float alpha)
		{
			if (_hasDirectionParticles)
			{
				// _left is horizontal and perpendicular to forward, and _down is perpendicular to
				// both; for forward (0,0,1) they are (-1,0,0) and (0,-1,0). A vertical forward
				// makes both zero.
				_left = Vector3.Cross(forward, Vector3.up);
				_down = Vector3.Cross(forward, _left);
			}
			
			for(int ii = 0, jj = subEffects.Length; ii != jj; ++ii)
			{
				SubEffect subEffect = subEffects[ii];			
				
				var pEmitter = subEffect.effect;
				
				Play(subEffect.forwardParticles, pos, forward, pEmitter, alpha, forward);
				
				int directionParticlesCount = subEffect.directionParticles.Length;
				if (directionParticlesCount == 0)
					continue;

				int iii = 0;
				int nextIii;
				// The direction components weight left, down and forward, so (0,0,1) fires
				// straight ahead and (1,0,0) fires to the left.
				do
				{
					var directonParticles = subEffect.directionParticles[iii];
					Play(
						directonParticles.particles,
						pos,
						_left * directonParticles.direction.x + _down * directonParticles.direction.y + forward * directonParticles.direction.z,
						pEmitter,
						alpha,
						forward
					);
					nextIii = iii + 1;
				} while ((iii = nextIii) != directionParticlesCount);
			}				
        }

	    /// <summary>
	    /// Each sub-effect adds emitterVelocity scaled by inheritVelocityScale to every particle; a
	    /// scale of 0.5 on a 10 m/s emitter adds 5 m/s.
	    /// </summary>
	    public void Play(Vector3 pos, Vector3 forward, Vector3 emitterVelocity, float alpha)
	    {
		    if (_hasDirectionParticles)
		    {
			    _left = Vector3.Cross(forward, Vector3.up);
			    _down = Vector3.Cross(forward, _left);
		    }

			float dt = Time.deltaTime;
			
			for(int ii = 0, jj = subEffects.Length; ii != jj; ++ii)
			{
				SubEffect subEffect = subEffects[ii];			

				Vector3 velocity = emitterVelocity * subEffect.inheritVelocityScale;
				
				var pEmitter = subEffect.effect;
				
				Play(subEffect.forwardParticles, pos, forward, velocity, dt, pEmitter, alpha, forward);
				
				int directionParticlesCount = subEffect.directionParticles.Length;
				if (directionParticlesCount == 0)
					continue;

				int iii = 0;
				int nextIii;
				do
				{
					var directonParticles = subEffect.directionParticles[iii];
					Play(
						directonParticles.particles,
						pos,
						_left * directonParticles.direction.x + _down * directonParticles.direction.y + forward * directonParticles.direction.z,
						velocity,
						dt,
						pEmitter,
						alpha,
						forward
					);
					nextIii = iii + 1;
				} while ((iii = nextIii) != directionParticlesCount);
			}				
        }
	    
	    /// <summary>
	    /// Emits one particle per entry; offsetDir places the spawn point along the muzzle axis,
	    /// while dir sets the direction of travel.
	    /// </summary>
	    private void Play(SubEffect.Particle[] particles, Vector3 pos, Vector3 dir, ParticleEmitter effect, float alpha, Vector3 offsetDir)
	    {
		    for (int iii = 0, iiiLength = particles.Length; iii != iiiLength; ++iii)
		    {
			    SubEffect.Particle particle = particles[iii];
				
			    effect.particle.position = pos + offsetDir * particle.offset;
			    effect.particle.velocity = dir * particle.speed;
                
			    // One draw sets rotation, size and lifetime together and seeds the particle, so
			    // with positive ranges the larger particles also live longer.
			    uint rand = GameplayUtils.Rand.instance.uintValue;
			    var rnd01 = GameplayUtils.Rand.GetFloatValue(rand);
			    effect.particle.rotation = particle.startRotationMin + particle.startRotationRange * rnd01;
			    effect.particle.size = particle.sizeMin + particle.sizeRange * rnd01;

			    // Overwrites the stored Particle colour with white scaled by alpha on all four
			    // channels, so alpha 0.2 gives 51. Convert.ToByte throws outside 0..255, so alpha
			    // must stay within 0..1.
			    particle.color.r = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.g = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.b = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.a = Convert.ToByte((Convert.ToSingle(255) * alpha));			    
			    effect.particle.color = particle.color;
			    effect.particle.randomSeed = rand;
			    effect.particle.startLifetime = effect.particle.lifetime = particle.lifetimeMin + particle.lifetimeRange * rnd01;
			    effect.Emit();							
		    }
	    }
	    
	    /// <summary>
	    /// The spawn point is stepped back by one frame of motion, velocity times dt, so after its
	    /// first update the particle sits at the muzzle offset.
	    /// </summary>
	    private void Play(SubEffect.Particle[] particles, Vector3 pos, Vector3 dir, Vector3 vel, float dt, ParticleEmitter effect, float alpha, Vector3 forward)
	    {
		    for (int iii = 0, iiiLength = particles.Length; iii != iiiLength; ++iii)
		    {
			    SubEffect.Particle particle = particles[iii];

				Vector3 velocity = vel + dir * particle.speed;
				
			    effect.particle.position = pos + forward * particle.offset - velocity * dt;
			    effect.particle.velocity = velocity;
                
			    uint rand = GameplayUtils.Rand.instance.uintValue;
			    var rnd01 = GameplayUtils.Rand.GetFloatValue(rand);
			    effect.particle.rotation = particle.startRotationMin + particle.startRotationRange * rnd01;
			    effect.particle.size = particle.sizeMin + particle.sizeRange * rnd01;

			    particle.color.r = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.g = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.b = Convert.ToByte((Convert.ToSingle(255) * alpha));
			    particle.color.a = Convert.ToByte((Convert.ToSingle(255) * alpha));			    
			    effect.particle.color = particle.color;
			    effect.particle.randomSeed = rand;
			    effect.particle.startLifetime = effect.particle.lifetime = particle.lifetimeMin + particle.lifetimeRange * rnd01;
			    effect.Emit();							
		    }
	    }

	    /// <summary>
	    /// effect is not serialized, so it stays null in a loaded asset until Use binds it.
	    /// </summary>
	    [Serializable]
	    public class SubEffect
	    {
		    public GameObject effectPrefab;
		    [NonSerialized]
		    public ParticleEmitter effect;
		    public float inheritVelocityScale;
		    public Particle[] forwardParticles;
		    public DirectionParticles[] directionParticles;
		    
		    [Serializable]
		    public class Particle
		    {
			    public float offset;

			    public float speed;
			    
			    public float startRotationMin;
			    public float startRotationRange;
			    
			    public float sizeMin;
			    public float sizeRange;

			    public float lifetimeMin;
			    public float lifetimeRange;
			    
			    public Color32 color = new Color32(255, 255, 255, 255);
		    }
		    
		    [Serializable]
		    public class DirectionParticles
		    {
			    public Vector3 direction;
			    public Particle[] particles;
		    }
	    } 
    }
}
