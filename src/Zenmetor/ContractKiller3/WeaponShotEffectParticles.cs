/*
 * Draws each shot by emitting one projectile particle and one trail particle from emitters
 * obtained from the particle effect manager. The emitters are fetched once in Init. Each shot sets
 * the emitter's particle template and then emits. HideTracer sets both templates to size zero.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponShotEffectParticles : WeaponShotEffect
    {
        private const float TracerMaxRange = 100;

        public GameObject ProjectileEffectPrefab;
        public GameObject TrailEffectPrefab;
        public float TrailSpeed = 60;

        private ParticleEmitter _projectileEffect;
        private ParticleEmitter _trailEffect;

        private float _projectileSpeed;

        /// <summary>
        /// The reciprocal of TrailSpeed, stored once in Init.
        /// </summary>
        private float _invProjectileTrailSpeed;

        public override void Init(float projectileSpeed)
        {
            _projectileSpeed = projectileSpeed;

            if (ProjectileEffectPrefab != null)
            {
                _projectileEffect = ParticleEffectManager.instance.GetParticleEmitter(ProjectileEffectPrefab);
            }
            else
            {
                _projectileEffect = null;
            }

            if (TrailEffectPrefab != null)
            {
                _trailEffect = ParticleEffectManager.instance.GetParticleEmitter(TrailEffectPrefab);
            }
            else
            {
                _trailEffect = null;
            }

            _invProjectileTrailSpeed = 1.0f / TrailSpeed;
        }

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
        {
            // ReferenceEquals compares against a true null reference, skipping any overloaded ==
            // operator.
            if (!object.ReferenceEquals(_projectileEffect, null))
            {
                // The particle lives until its front reaches the end of the shot; for distance
                // 100, length 10 and speed 150 that is 0.6 s.
                float bulletLifeTime = (distance - _projectileEffect.particleLength) / _projectileSpeed;
                _projectileEffect.particle.position = position;
                _projectileEffect.particle.velocity = direction * _projectileSpeed;
                _projectileEffect.particle.size = _projectileEffect.minSize;
                _projectileEffect.particle.color = _projectileEffect.color;
                _projectileEffect.particle.startLifetime = _projectileEffect.particle.lifetime = bulletLifeTime;

                _projectileEffect.Emit();
            }

            if (!object.ReferenceEquals(_trailEffect, null))
            {
                float trailLifeTime = _trailEffect.minLifetime;

                // The trail speed is (100 - lifetime / TrailSpeed) / TrailSpeed; with TrailSpeed
                // 60 and lifetime 0.5 that is about 1.67 units per second.
                _trailEffect.particle.velocity = direction * (TracerMaxRange - trailLifeTime * _invProjectileTrailSpeed) * _invProjectileTrailSpeed;
                _trailEffect.particle.size = _trailEffect.minSize;
                _trailEffect.particle.position = position;
                _trailEffect.particle.color = _trailEffect.color;
                _trailEffect.particle.startLifetime = _trailEffect.particle.lifetime = trailLifeTime;

                _trailEffect.Emit();
            }
        }

        public override void HideTracer()
        {
            // Only the template size changes, so particles already emitted are unaffected and
            // later emissions start at size zero until DrawTracer resets the size.
            if (!object.ReferenceEquals(_projectileEffect, null))
            {
                _projectileEffect.particle.size = 0;
            }

            if (!object.ReferenceEquals(_trailEffect, null))
            {
                _trailEffect.particle.size = 0;
            }
        }
    }
}
