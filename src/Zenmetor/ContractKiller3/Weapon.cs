/*
 * Base MonoBehaviour for weapons that turns raycast hits into hit effects and damage. Start
 * replaces the hitEffects prefabs with pooled caches from ObjectCacheManager, indexed by
 * Hitable.SurfaceType value. ProcessHit takes the surface from the collider's physics material
 * name, or else from a Hitable on the collider or its rigidbody, activates the matching effect and
 * returns that Hitable. GetAffectedElements reduces raycast hits to one per Destructible,
 * favouring an AI head hit. Damage runs _damage through the overridable ModifyDamage before
 * handing it to the target's destructible.
 */
using Zenmetor.ObjectCache;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class Weapon : MonoBehaviour, IWeapon
    {
        /// <summary>
        /// Order matters: element i is used for the SurfaceType whose integer value is i, and
        /// element 0 is the fallback.
        /// </summary>
        public GameObject[] hitEffects;

        /// <summary>
        /// Stays null until Start, and stays null if no prefabs were assigned; hasHitEffects tests
        /// exactly this.
        /// </summary>
        CachedObject.Cache[] _hitEffectsCache = null;

        /// <summary>
        /// Set by subclasses; Damage and impactForceFactor read it.
        /// </summary>
        protected DamageDescription _damage;

        #region Common Weapon methods

        public virtual float GetScoreMultiplier()
        {
            return 1;
        }

        #endregion

        #region Common MonoBehaviour methods

        protected virtual void Awake()
        {
            // cache transform
            transform = base.transform;
        }

        protected virtual void Start()
        {
            // cache hit effects
            CacheHitEffects();
        }

        void CacheHitEffects()
        {
            if (hitEffects == null)
            {
                return;
            }

            var manager = ObjectCacheManager.instance;
            var size = hitEffects.Length;
            if (size > 0)
            {
                _hitEffectsCache = new CachedObject.Cache[size];
                for (int i = 0; i != size; ++i)
                {
                    _hitEffectsCache[i] = manager.GetCache(hitEffects[i]);
                }
            }

            // Clearing the prefab array makes a second call a no-op while keeping the caches.
            hitEffects = null;
        }

        protected virtual void OnDestroy()
        {
        }

        #endregion

        #region IWeapon

        public bool silenced { get; protected set; }
        public Transform transform { get; private set; }
        public object owner { get; set; }

        public float impactForceFactor
        {
            // Maps damage 23–240 onto 0.5–1.0: damage 100 gives (100 − 23) / 434 + 0.5 ≈ 0.68, and
            // anything above 240 gives (240 − 23) / 434 + 0.5 = 1.0.
            get { return (Mathf.Clamp(_damage.damage, 23f, 240f) - 23f) / 434f + 0.5f; }
        }

        #endregion

        #region Common Weapon methods

        protected virtual Hitable ProcessHit(Collider collider, Vector3 point, Vector3 normal, bool withHitEffect)
        {
            // Stone is the default when there is no collider or no surface can be found.
            Hitable.SurfaceType surfaceType = Hitable.SurfaceType.Stone;
            Hitable hitable = null;
            bool found = false;

            if (collider != null)
            {
                if (collider.sharedMaterial != null)
                {
                    try
                    {
                        // The physics material's name must exactly match a SurfaceType name;
                        // otherwise Enum.Parse throws, the exception is swallowed, and the Hitable
                        // lookup below is used instead.
                        surfaceType = (Hitable.SurfaceType)System.Enum.Parse(typeof(Hitable.SurfaceType), collider.sharedMaterial.name);
                        found = true;
                    }
                    catch
                    {
                        /*skip*/
                    }
                }
                // The Hitable is looked up only when the material gave no surface, so a hit on a
                // collider whose material name parsed returns null even if it has a Hitable.
                if (!found)
                {
                    // get hitable
                    hitable = collider.GetComponent<Hitable>();
                    // Falls back to the rigidbody's object for compound colliders whose child has
                    // no Hitable.
                    if (hitable == null && collider.attachedRigidbody)
                    {
                        hitable = collider.attachedRigidbody.GetComponent<Hitable>();
                    }

                    // get surface type from hitable
                    if (hitable != null)
                    {
                        surfaceType = hitable.surfaceType;
                    }
                }
            }

            // activate hit effect
            if (hasHitEffects && withHitEffect)
            {
                // The caller decides per hit whether to show an effect; nothing is spawned unless
                // caches exist.
                GetHitEffect(surfaceType).Activate(point, normal);
            }

            return hitable;
        }

        protected RaycastHit[] GetAffectedElements(RaycastHit[] hits)
        {
            // Keyed by Destructible so several colliders of one target count once.
            var affectedElements = new Dictionary<Destructible.Destructible, RaycastHit>();

            for (int i = 0; i < hits.Length; ++i)
            {
                var hitable = hits[i].collider.GetComponent<Hitable>();
                if (hitable == null && hits[i].collider.attachedRigidbody)
                {
                    hitable = hits[i].collider.attachedRigidbody.GetComponent<Hitable>();
                }

                // Hits without a Hitable, or whose Hitable has no destructible, are dropped.
                if (hitable != null && hitable.destructible != null)
                {
                    // The first hit seen per target is kept, except that a later hit on an
                    // AIDestructible's head replaces it.
                    if (!affectedElements.ContainsKey(hitable.destructible))
                    {
                        affectedElements.Add(hitable.destructible, hits[i]);
                    }
                    else if (hitable.destructible is AIDestructible && (hitable.destructible as AIDestructible).HeadHitable == hitable)
                    {
                        // Removed before adding because Dictionary.Add throws on an existing key.
                        affectedElements.Remove(hitable.destructible);
                        affectedElements.Add(hitable.destructible, hits[i]);
                    }
                }
            }

            // One hit per distinct destructible, in the dictionary's enumeration order.
            return affectedElements.Values.ToArray<RaycastHit>();
        }

        protected virtual DamageDescription ModifyDamage(DamageDescription damage, float distance)
        {
            return damage;
        }

        protected virtual DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
        {
            // The modified value is stored back into _damage, so the next Damage call starts from
            // it rather than from the earlier value.
            _damage = ModifyDamage(_damage, distance);
            // Requires hitable.destructible to be non-null, as GetAffectedElements ensures for the
            // hits it returns.
            return hitable.destructible.ReceiveDamage(this, _damage, hitable);
        }

        #endregion

        #region Common protected methods

        protected bool hasHitEffects
        {
            get { return _hitEffectsCache != null; }
        }

        protected HitEffect GetHitEffect(Hitable.SurfaceType surfaceType)
        {
            var id = (int)surfaceType;
            // Surface values past the cache length use entry 0: with three prefabs, surface value
            // 5 plays the effect at index 0. Callers must check hasHitEffects first, since the
            // array is null otherwise.
            return (_hitEffectsCache[id < _hitEffectsCache.Length ? id : 0].RetainObject() as HitEffect);
        }

        #endregion
    }
}
