/*
 * Sends each shot through a tracer effect and a hit callback. MakeShot draws the tracer, and for
 * non-missing shots calls ProcessHit right away through MakeHitShot. Update walks a list of active
 * hit entries in _hits, counting each one's distance down by the projectile's travel per frame. An
 * entry is processed and removed when its distance reaches zero. ProcessHit must be assigned
 * before any hit, since it is invoked without a null check.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponProjectilesController
    {
        public delegate void ProcessHitDelegate(ref RaycastHit hit, bool withHitEffect);

        public ProcessHitDelegate ProcessHit;

        private float _projectileSpeed;
        /// <summary>
        /// The reciprocal is stored so that travel time is a multiplication: distance times
        /// _invProjectileSpeed.
        /// </summary>
        private float _invProjectileSpeed;

        /// <summary>
        /// Number of live entries at the front of _hitIndices; Update reads only those.
        /// </summary>
        private int _activeHitCount;
        /// <summary>
        /// Indirection into _hits; a finished entry is removed by copying the last live index over
        /// it.
        /// </summary>
        private int[] _hitIndices;
        private int _currentHitIndex;

        private RaycastHit[] _hits;
        private int _maxHitIndexMask;

        private WeaponShotEffect _shotEffect;

        /// <summary>
        /// Asserts that the effect is set, then initialises it with the same projectile speed; a
        /// speed of zero makes the stored reciprocal infinite.
        /// </summary>
        public void Init(float projectileSpeed, WeaponShotEffect shotEffect)
        {
            _shotEffect = shotEffect;
            Assertion.Check(_shotEffect != null, "ShotEffect property was not set for weapon");
            _projectileSpeed = projectileSpeed;
            _shotEffect.Init(_projectileSpeed);
            _invProjectileSpeed = 1.0f / _projectileSpeed;

            _hitIndices = new int[1 << 5];
            _hits = new RaycastHit[8];
            _maxHitIndexMask = 4;
        }

        public void MakeShot(Vector3 visualPosition, Vector3 visualShotDir, float distance, bool missShot, RaycastHit hit) 
        {
            // The hit is stored in the current slot, and the slot is then passed by reference so
            // the callback sees the stored copy.
            _hits[_currentHitIndex] = hit;

            _shotEffect.DrawTracer(visualPosition, visualShotDir, distance);

            if(!missShot)
            {
                MakeHitShot(visualPosition, ref _hits[_currentHitIndex], true);
            }
        }

        public void MakeShotWithoutEffect(Vector3 visualPosition, Vector3 visualShotDir, float distance, bool missShot, RaycastHit hit)
        {
            _hits[_currentHitIndex] = hit;

            if (!missShot)
            {
                MakeHitShot(visualPosition, ref _hits[_currentHitIndex], false);
            }
        }

        private void MakeHitShot(Vector3 position, ref RaycastHit hit, bool withHitEffect) 
        {
            var timeToHit = hit.distance * _invProjectileSpeed;

            // The slot index is advanced and AND-ed with _maxHitIndexMask rather than taken modulo
            // the array length.
            _currentHitIndex++;
            _currentHitIndex &= _maxHitIndexMask;

            var tmpTimeFlt = Time.deltaTime;
            var tmpBulletSpeedFlt = _projectileSpeed;
            {
                tmpBulletSpeedFlt *= (float)timeToHit * 0.5f / tmpTimeFlt;
            }

            // The callback runs immediately with the caller's choice of hit effect.
            ProcessHit(ref hit, withHitEffect);
        }

        public void HideProjectiles()
        {
            _shotEffect.HideTracer();
        }

        private bool CheckHit(float deltaDistance, ref RaycastHit hit) 
        {
            float nextDistance;
            // The stored distance is reduced in place; at zero or below it is restored from
            // barycentricCoordinate.y before the callback runs.
            if ((nextDistance = (hit.distance -= deltaDistance)) <= 0.0) {
                hit.distance = hit.barycentricCoordinate.y;
                ProcessHit(ref hit, true);
                return true;
            }

            return false;
        }

        public void Update()
        {            
            if (_activeHitCount != 0)
            {
                var tmpBulletSpeedFlt = _projectileSpeed * Time.deltaTime;

                // i advances only when an entry survives, because a removed entry is replaced by
                // the last one, which must then be checked too. For example, with three entries,
                // if entry 0 finishes, it becomes the former entry 2, the count becomes 2, and
                // index 0 is checked again.
                for (int i = 0; ; )
                {
                    if (CheckHit(tmpBulletSpeedFlt, ref _hits[_hitIndices[i]]))
                    {
                        _hitIndices[i] = _hitIndices[--_activeHitCount];
                    }
                    else
                    {
                        i++;
                    }

                    if (i == _activeHitCount)
                    {
                        break;
                    }
                }
            }
        }
    }   
}
