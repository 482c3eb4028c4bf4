/*
 * Implements a hitscan firearm that later weapon classes build on. Awake picks a muzzle effect for
 * the graphics quality, creates the ammo provider and sets single-bullet defaults. Start hands the
 * projectile speed and ShotEffect to the projectile controller and routes its hit callback to
 * ProcessHit. MakeShot spends one round through OccureShot, then for each bullet adds spread,
 * raycasts and gives the result to the controller, which Update advances each frame. Reload
 * methods only drive the reload sound, except FinishReloading, which refills the provider and
 * broadcasts the new count. Sounds registered through InitSound and InitReloadSound are released
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AmmoWeapon : Weapon , Zenmetor.Actor.IAmmoWeapon, Zenmetor.Destructible.IWeapon
    {
        #region params

        /// <summary>
        /// Layers hit by every raycast in MakeShot.
        /// </summary>
        public LayerMask collisionLayerMask;

        public WeaponShotEffect ShotEffect;

        /// <summary>
        /// Entered as a positive magnitude; Start turns it into a negative tenth (50 becomes -5),
        /// and ProcessHit applies it only below -0.01.
        /// </summary>
        public float hitImpulse;

        public MuzzleEffectConfig muzzleEffectHiQuality;
        public MuzzleEffectConfig muzzleEffectLowQuality;

        /// <summary>
        /// Awake compares this level with the current quality to choose between the two muzzle
        /// configs.
        /// </summary>
        public GraphicsQuality.Quality hiQualityThreshold;

        /// <summary>
        /// Set in the inspector to bypass the quality-based choice made in Awake.
        /// </summary>
        [SerializeField] 
        protected MuzzleEffectConfig muzzleEffect;

        /// <summary>
        /// Read once, in Start, when the projectile controller is initialised; a subclass must
        /// change it before then.
        /// </summary>
        protected float projectileSpeed = 150f; // Meters per second

        #endregion

        /** Weapon properties */

        public int bulletsPerShot { get; protected set; }
        public int bulletsInBurst { get; protected set; }
        public float shotInterval { get; protected set; }
        public float reloadTime { get; protected set; }

        /// <summary>
        /// Converted to a spread angle of |dispersion × 45| degrees by DispersionToSpreadAngle.
        /// </summary>
        public float dispersion { get; protected set; } 
        
        /// <summary>
        /// Pool of shot sounds; PlayShootSound picks one at random per shot.
        /// </summary>
        private readonly List<Zenmetor.SoundManager.ISoundEffect> _shootSounds = new List<Zenmetor.SoundManager.ISoundEffect>();
        /// <summary>
        /// Holds the instance for the first sound id passed to AddSound. This class never plays it,
        /// but subclasses use it as a looping shot sound.
        /// </summary>
        protected Zenmetor.SoundManager.ISoundEffectInstance _shootSoundInstance { get; private set; }
        private Zenmetor.SoundManager.ISoundEffectInstance _reloadSoundInstance;

        /// <summary>
        /// Chance, rolled per bullet, that the hit effect is shown; the roll is passed inverted as
        /// the skip-effect flag.
        /// </summary>
        public float playHitEffectProbability = 1f;

        /// <summary>
        /// Alpha passed to every muzzle effect Play call.
        /// </summary>
        protected float _muzzleEffectAlpha = 1f;

        /// <summary>
        /// Origin of visualPosition and firingPosition; Awake sets it to the weapon root.
        /// </summary>
        protected Transform _firingDummy;

        protected WeaponProjectilesController _projectileController = new WeaponProjectilesController();

        /// <summary>
        /// Created in Awake, so ammo, ammoCapacity and CheckShotAbility need Awake to have run.
        /// </summary>
        protected IAmmoProvider _ammoProvider;

        #region Ammo Handling

        public int ammo
        {
            get { return _ammoProvider.ammoCurrent; }
        }

        public int ammoCapacity
        {
            get { return _ammoProvider.ammoCapacity; }
        }

        public IAmmoProvider ammoProvider
        {
            get { return _ammoProvider; }
        }

        #endregion

        /*-----------*/

        protected override void Awake()
        {
            base.Awake();

            if (muzzleEffect == null)
            {
                // The threshold being better than the current quality means the device is below
                // it, so the low-quality effect is chosen.
                if (Env.qualitySettings.Quality.IsBetterThanCurrent(hiQualityThreshold))
                    muzzleEffect = muzzleEffectLowQuality;
                else
                    muzzleEffect = muzzleEffectHiQuality;
            }

            // Each weapon gets its own provider; ammo, reloads and CheckShotAbility all go through
            // it.
            _ammoProvider = new AmmoDurableProvider(1, false);

            bulletsPerShot = 1;
            bulletsInBurst = 1;

            // Subclasses can replace this with a child dummy found by FindDummyInTransform.
            _firingDummy = transform;
        }

        protected override void Start()
        {
            base.Start();

            // Prepares the effect once, before MakeShot or ReplayMuzzleEffect can play it.
            if (muzzleEffect != null)
                muzzleEffect.Use();

            Assertion.Check(ShotEffect != null, "ShotEffect property was not set for object \"{0}\"", name);

            _projectileController.Init(projectileSpeed, ShotEffect);
            // Hits the controller reports come back here, which is where damage, impulse and
            // impact are applied.
            _projectileController.ProcessHit = ProcessHit;
			
			// Runs once per Start. A negative inspector value becomes positive here, and
			// ProcessHit then never applies it.
			hitImpulse = -hitImpulse * 0.1f;
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
			
            foreach (var sound in _shootSounds)
            {
                sound.Dispose();
            }
            _shootSounds.Clear();

            if (_shootSoundInstance != null)
            {
                _shootSoundInstance.Dispose();
                _shootSoundInstance = null;
            }

            if (_reloadSoundInstance != null)
            {
                _reloadSoundInstance.Dispose();
                _reloadSoundInstance = null;
            }
        }

        /// <summary>
        /// Only starts the sound; ammo changes only in FinishReloading.
        /// </summary>
        public void StartReloading()
        {
            if (_reloadSoundInstance != null)
            {
                _reloadSoundInstance.position = transform.position;
                _reloadSoundInstance.Play();
            }
        }

        public void AbortReloading()
        {
            if (_reloadSoundInstance != null)
            {
                _reloadSoundInstance.Stop();
            }
        }

        public void FinishReloading()
        {
            _ammoProvider.Reload();

            GameMessenger.Get<MessageAmmoChanged>().Send(this, ammo, ammoCapacity);
        }

        /// <summary>
        /// For example, dispersion 0.1 gives 4.5 degrees. The sign is dropped.
        /// </summary>
        public static float DispersionToSpreadAngle(float dispersion)
        {
            return Mathf.Abs(dispersion * 45f);
        }

        /// <summary>
        /// Takes an axis perpendicular to dir (up × dir), spins it around dir by a random angle,
        /// then tilts dir around that axis by a random angle within ±spread. The spin uses Unity's
        /// int Range, so whole degrees from -180 to 179. With dispersion 0 the tilt is 0 and the
        /// normalized dir comes back.
        /// </summary>
        public static Vector3 AddDispersion(Vector3 dir, float dispersion)
        {
            float spreadAngle = DispersionToSpreadAngle(dispersion);

            dir = dir.normalized;
            Vector3 cross = Vector3.Cross(Vector3.up, dir);
            Quaternion QR = Quaternion.AngleAxis(UnityEngine.Random.Range(-180, 180), dir);
            var mR = Matrix4x4.TRS(Vector3.zero, QR, Vector3.one);
            var axis = mR.MultiplyVector(cross);

            var Q = Quaternion.AngleAxis(UnityEngine.Random.Range(-spreadAngle, spreadAngle), axis);
            var m = Matrix4x4.TRS(Vector3.zero, Q, Vector3.one);
            return m.MultiplyVector(dir);
        }

        /// <summary>
        /// firingPosition is the raycast origin and visualPosition is where projectiles and muzzle
        /// flash are drawn. Both come from _firingDummy unless overridden.
        /// </summary>
        virtual protected Vector3 firingPosition { get { return visualPosition; } }
        virtual protected Vector3 visualPosition { get { return _firingDummy.position; } }

        public virtual void MakeShot(Vector3 dir, float damageMultiplier)
        {
            // Called once per call, so one round is spent however many bullets are fired.
            OccureShot();

            for (int i = 0; i < bulletsPerShot; i++)
            {
                Vector3 shotDir = AddDispersion(dir, dispersion);

                RaycastHit hit;
                bool hasHit;
                Vector3 pos;
                Vector3 hitNormal;

                float realDistance = 0;
                Vector3 curFiringPos = firingPosition;

                // Counts consecutive casts that hit at zero distance on a segment that also
                // started at zero; the loop gives up after 5, because such a hit never moves the
                // origin forward.
                int dotProcCounter = 0;
                do
                {
                    hasHit =
                        Physics.Raycast(curFiringPos, shotDir, out hit, 1000.0f, (int)collisionLayerMask);

                    if(hasHit && realDistance < 0.001f && hit.distance < 0.001f)
                        dotProcCounter ++;
                    else
                        dotProcCounter = 0;

                    // realDistance is the length of the last cast only, measured from its own
                    // origin, and 1000 on a miss.
                    realDistance = hasHit ? hit.distance : 1000.0f;
                    pos = hasHit ? hit.point : curFiringPos + shotDir*1000.0f;
                    // Not a surface normal: this is the unit direction from the visual position to
                    // the end point.
                    hitNormal = (pos - visualPosition).normalized;

                    // Moves the origin 10% past the hit, so a hit 2 m away starts the next cast
                    // 2.2 m along.
                    curFiringPos += shotDir*realDistance*1.1f;

                } while (hasHit && Vector3.Dot(hitNormal, dir) < 0.7f && dotProcCounter < 5);

                bool playHit = UnityEngine.Random.Range(0f, 1f) < playHitEffectProbability;
                // When the final cast missed, hit is the default struct.
                _projectileController.MakeShot(visualPosition, hitNormal, realDistance, !playHit, hit);
            }

            // Plays once per call, after all bullets.
            if (CanPlayMuzzleEffect() && muzzleEffect != null)
                muzzleEffect.Play(visualPosition, dir.normalized, _muzzleEffectAlpha);
        }

        protected virtual bool CanPlayMuzzleEffect()
        {
            return true;
        }

        /// <summary>
        /// Stops before replaying and also hides in-flight projectiles, so the view restarts from
        /// the given pose.
        /// </summary>
        public void ReplayMuzzleEffect(Vector3 pos, Vector3 dir)
        {
            if (muzzleEffect != null)
            {
                muzzleEffect.Stop();
                if (CanPlayMuzzleEffect())
                    muzzleEffect.Play(pos, dir, _muzzleEffectAlpha);
            }

            _projectileController.HideProjectiles();
        }

        public virtual bool CheckShotAbility()
        {
            return _ammoProvider.AnyAmmoLeft();
        }


        /// <summary>
        /// Order is sound, then ammo spend, then the shot broadcast.
        /// </summary>
        protected virtual void OccureShot()
        {
            PlayShootSound();

            _ammoProvider.DecreaseAmmo(1);

            GameMessenger.Get<MessageShotOccured>().Send(this);
        }

        protected virtual void PlayShootSound()
        {
            if (_shootSounds.Count > 0)
            {
                _shootSounds.GetRandom().Play(transform.position);
            }
        }

        /// <summary>
        /// The collider-based overload resolves the target. Damage needs a destructible, the
        /// impulse needs a rigidbody and a prepared hitImpulse, and Impactable targets also get the
        /// unnormalised vector from the weapon to the hit point.
        /// </summary>
        protected virtual void ProcessHit(ref RaycastHit hit, bool withHitEffect)
        {
            var hitable = ProcessHit(hit.collider, hit.point, hit.normal, withHitEffect);

            // ReferenceEquals tests only for a real null reference and skips Unity's overloaded
            // equality.
            if (!ReferenceEquals(hitable, null))
            {
                if (!ReferenceEquals(hitable.destructible, null))
                {
                    Damage(hitable, hit.distance, hit.point);
                }

                Rigidbody rigBody = hitable.rigidbody;
                // After Start hitImpulse is negative, so the force points against the surface
                // normal, into the hit object.
                if (rigBody != null && hitImpulse < -0.01f)
                    rigBody.AddForce(hit.normal*hitImpulse, ForceMode.Impulse);

                if (hitable is Impactable)
                {
                    Impactable imp = hitable as Impactable;
                    imp.Impact(this, hit.point - transform.position);
                }
            }
        }

        /// <summary>
        /// Advances projectiles every frame; overriding subclasses call base.Update.
        /// </summary>
        protected virtual void Update()
        {
            _projectileController.Update();
        }

        protected Transform FindDummyInTransform(Transform parentTr, string dummyName)
        {
            // Includes inactive children and returns the first exact name match, or null.
            return parentTr.GetComponentsInChildren<Transform>(true).ToList().Find(tr => tr.name == dummyName);
        }

        protected void InitSound(string soundID)
        {
            // An empty id registers nothing. A tag with available optional assets adds every asset
            // path; otherwise the id itself is added.
            if (!string.IsNullOrEmpty(soundID))
            {
                if (Env.play.HasAvailableOptionalAssetsByTag(soundID))
                {
                    var availableOptionalAssetRefs = Env.play.GetAvailableOptionalAssetsByTag(soundID);
                    foreach (Zenmetor.ContractKiller3.Model.OptionalAssetRef optionalAssetRef in availableOptionalAssetRefs)
                    {
                        AddSound(optionalAssetRef.path);
                    }
                }
                else
                {
                    AddSound(soundID);
                }
            }
        }

        /// <summary>
        /// A missing effect is reported through Assertion and left out of the pool. Only the first
        /// id processed sets _shootSoundInstance.
        /// </summary>
        private void AddSound(string soundId)
        {
            var soundEffect =
                Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundId);

            Assertion.Check(null != soundEffect, "Can't find sound fx for HitEffect with name = " + soundId);

            if (soundEffect != null)
                _shootSounds.Add(soundEffect);

            if (_shootSoundInstance == null)
                {
                _shootSoundInstance =
                    Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(soundId);
            }
        }
        /// <summary>
        /// Without this call, StartReloading and AbortReloading do nothing.
        /// </summary>
        protected void InitReloadSound(string reloadSoundID)
        {
            _reloadSoundInstance = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(reloadSoundID);
        }
    }
}
