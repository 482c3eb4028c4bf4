/*
 * Implements a weapon that charges while the trigger is held and fires a blast whose damage grows
 * with the stored charge. SetShootingState(true) plays the charge effect and starts charging;
 * Update then adds frame time to ChargingTime, which broadcasts progress, and raises the glow.
 * CheckShotAbility refuses while charging, so the shot follows release. MakeShot turns the time
 * into a charge count and damage, resets the charge, and applies the blast through a sphere cast,
 * plus one raycast for the visible projectile. SetDescriptor creates the effect and max charge
 * time that Update and MakeShot need.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChargingPlayerWeapon : PlayerWeapon
    {
        public GameObject EffectPrefab;

        /// <summary>
        /// In zoom the effect is unparented and placed this far along the camera's forward axis
        /// from the visual position.
        /// </summary>
        public float ChargeEffectDistanceFromCameraInZoom = 0.2f;

        public string charging_sound_id;
        public string charged_loop_sound_id;

        /// <summary>
        /// Glow is the charge fraction times this, so half charged with 2 gives intensity 1.
        /// </summary>
        public float glow_coefficient = 2f;

        private Transform _glowTransform;
        /// <summary>
        /// The effect's parent after SetDescriptor; the effect is bound back to it when leaving
        /// zoom.
        /// </summary>
        private Transform _effectDefaultTransform;

        /// <summary>
        /// Time to reach max_charges; for example, 5 charges at 2 per second take 2.5 s.
        /// </summary>
        private float _maxChargeTime;
        /// <summary>
        /// Written only through ChargingTime, so every change is broadcast.
        /// </summary>
        private float _chargingTime;
        private bool _charging = false;
        private WeaponVisualEffect _effect;

        private Zenmetor.SoundManager.ISoundEffectInstance _chargingEffectInstance;
        private Zenmetor.SoundManager.ISoundEffectInstance _chargedLoopEffectInstance;

        public float damage_per_charge { get; private set; }
        public float charges_per_second { get; private set; }
        public int max_charges { get; private set; }
        public float damage_multiplier_per_charge { get; private set; }

        public float damage_multiplier_uncharged { get; private set; }

        public float human_damage_charging_multiplier { get; private set; }

        public float chargingRadius { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            if (!string.IsNullOrEmpty(charging_sound_id))
            {
                _chargingEffectInstance =
                    Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(charging_sound_id);
            }
            if (!string.IsNullOrEmpty(charged_loop_sound_id))
            {
                _chargedLoopEffectInstance =
                    Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(charged_loop_sound_id);
            }

            // The Glow child is optional; SetGlowIntensity does nothing without it or its
            // renderer.
            _glowTransform = Utils.FindChildTransform(transform, "Glow");

            SetGlowIntensity(0.0f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_chargingEffectInstance != null)
                _chargingEffectInstance.Dispose();
            if (_chargedLoopEffectInstance != null)
                _chargedLoopEffectInstance.Dispose();
        }

        public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            base.SetDescriptor(descriptor);

            damage_multiplier_uncharged = descriptor.damage_multiplier_uncharged;
            damage_per_charge = descriptor.damage_per_charge;
            charges_per_second = descriptor.charges_per_second;
            max_charges = descriptor.max_charges;
            chargingRadius = descriptor.chargingRadius;

            damage_multiplier_per_charge = descriptor.damage_multiplier_per_charge;

            _maxChargeTime = max_charges / charges_per_second;

            // EffectPrefab must carry a WeaponChargingEffect, because the cast result below is
            // used without a null check.
            _effect =
                ((GameObject)Object.Instantiate(EffectPrefab, Vector3.zero, Quaternion.identity)).GetComponent
                    <WeaponVisualEffect>();

            _effect.gameObject.PlaceUnder(_firingDummy);

            (_effect as WeaponChargingEffect).SetupRequiredLength(_maxChargeTime);

            _effectDefaultTransform = _effect.transform.parent;
        }

        protected override void Update()
        {
            base.Update();

            UpdateCharge();

            // The parent is null only after switching to zoom, and then the effect follows the
            // camera by hand.
            if (_effect.transform.parent == null)
            {
                _effect.transform.position = visualPosition + Camera.main.transform.forward*ChargeEffectDistanceFromCameraInZoom;
            }
        }

        private void UpdateCharge()
        {
            if (_charging)
            {
                // Keeps growing past full charge; only the broadcast is clamped to 1.
                ChargingTime += Time.deltaTime;

                if (_chargedLoopEffectInstance != null)
                {
                    // Once past full charge, the loop sound is played.
                    if (_chargingTime > _maxChargeTime)
                    {
                        _chargedLoopEffectInstance.Play();
                    }
                }

                // Not clamped, so the glow keeps rising past full charge.
                SetGlowIntensity(ChargingTime/_maxChargeTime);
            }
        }

        private void SetGlowIntensity(float glow)
        {
            if (_glowTransform != null && _glowTransform.renderer != null)
            {
                _glowTransform.renderer.material.SetFloat("_Intensity", glow*glow_coefficient);
            }
        }

        public override void OnViewChangeFinished(ViewType viewType)
        {
            base.OnViewChangeFinished(viewType);

            // Zoom detaches the effect and puts it on the Default layer; other views rebind it on
            // the Ally layer.
            if (viewType == ViewType.FirstPersonZooming)
            {
                _effect.transform.parent = null;
                _effect.gameObject.SetObjectLayer(LayerMask.NameToLayer("Default"));
            }
            else
            {
                _effect.gameObject.SetObjectLayer(LayerMask.NameToLayer("Ally"));
                _effect.BindTo(_effectDefaultTransform);
            }
        }

        public override void SetShootingState(bool shooting)
        {
            base.SetShootingState(shooting);

            if (shooting)
            {
                _effect.Play();

                StartCharging();
            }
            else
            {
                _effect.Stop();

                StopCharging();
            }
        }

        private void StartCharging()
        {
            ChargingTime = 0.0f;
            _charging = true;

            if (_chargingEffectInstance != null)
            {
                _chargingEffectInstance.Play();
            }
        }

        private void StopCharging()
        {
            _charging = false;

            if (_chargingEffectInstance != null)
            {
                _chargingEffectInstance.Stop();
            }
            if (_chargedLoopEffectInstance != null)
            {
                _chargedLoopEffectInstance.Stop();
            }
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            int charges;
            // Must run before ChargingTime is reset below, since the damage is read from the
            // charge time.
            _damageValue = ChargedEMPDamage(out charges) * damageMultiplier;
            LoggerSingleton<AppLogger>.Info("damage = {0}", _damageValue);

            ChargingTime = 0.0f;
            SetGlowIntensity(0.0f);

            GameMessenger.Get<MessageChargedShotOccured>().Send(charges);

            OccureShot();

            for (int i = 0; i < bulletsPerShot; i++)
            {
                Vector3 shotDir = AddDispersion(dir, dispersion);

                bool playHit = UnityEngine.Random.Range(0f, 1f) < playHitEffectProbability;

                // Everything within chargingRadius along the 1000 m path is collected.
                RaycastHit[] hit
                    = Physics.SphereCastAll(firingPosition, chargingRadius, shotDir, 1000.0f, (int)collisionLayerMask);

                // Each selected hit gets an effectless projectile at its own distance, which
                // applies the hit.
                foreach (RaycastHit h in GetAffectedElements(hit))
                {
                    _projectileController.MakeShotWithoutEffect(visualPosition, shotDir, h.distance, !playHit, h);    
                }

                // A separate raycast gives the visible projectile and hit effect. On a miss hit2
                // keeps its default value.
                RaycastHit hit2;
                Physics.Raycast(firingPosition, shotDir, out hit2, 1000.0f, (int)collisionLayerMask);
                _projectileController.MakeShot(visualPosition, shotDir, 1000, false, hit2);

            }

            if (CanPlayMuzzleEffect() && muzzleEffect != null)
                muzzleEffect.Play(visualPosition, dir.normalized, _muzzleEffectAlpha);
        }

        /// <summary>
        /// Charging means the trigger is still held, so shots wait for release.
        /// </summary>
        public override bool CheckShotAbility()
        {
            if (_charging)
                return false;

            return base.CheckShotAbility();
        }

        private float ChargedEMPDamage(out int charges)
        {
            // For example, 1.3 s at 2 charges per second gives floor(2.6) = 2, capped at
            // max_charges.
            charges = Mathf.Min(Mathf.FloorToInt(_chargingTime*charges_per_second), max_charges);

            if (charges == 0)
            {
                return damage_multiplier_uncharged*damage_per_charge;
            }

            // Geometric series: d, r and n charges give d(1 − rⁿ)/(1 − r). With d 10, r 0.5 and n
            // 3 that is 10 × 0.875 / 0.5 = 17.5.
            return damage_per_charge*(1.0f - Mathf.Pow(damage_multiplier_per_charge, charges))/
                   (1.0f - damage_multiplier_per_charge);
        }

        /// <summary>
        /// Every write broadcasts the charge fraction, capped at 1.
        /// </summary>
        private float ChargingTime
        {
            get { return _chargingTime; }
            set
            {
                _chargingTime = value;
                GameMessenger.Get<MessageWeaponCharging>().Send(Mathf.Min(_chargingTime/_maxChargeTime, 1f));
            }
        }
    }
}
