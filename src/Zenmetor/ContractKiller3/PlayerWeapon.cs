/*
 * Player-held weapon configured from a PlayerWeaponDescriptor: HUD icon and scope, hip and zoom
 * accuracy sets, heat, critical hits, sounds and ammo. SetDescriptor must run before shooting,
 * because it sets the ammo provider, Accuracy and the damage template; it can run again and
 * replaces the previous HUD objects and scope handlers. Each Update advances the critical-hit
 * cooldown and the heat. Each hit goes through Damage and ModifyDamage, and each shot through
 * OccureShot, which notifies the HUD scope via ShotOccured. View-change messages switch zoomMode
 * and the accuracy set.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class PlayerWeapon : AmmoWeapon,
		MessageViewChangeFinished.ISubscriber,
		MessageViewChangeStarted.ISubscriber
	{
		public GameObject bulletCameraProjectileEffect;
		public GameObject bulletCameraTrailEffect;
		public Animation weaponAnimatedObject;
		public AnimationCurve recoilCurve;
		/// <summary>
		/// Multicast delegates; SetDescriptor attaches the scope behaviour's handlers here when the
		/// scope prefab has one.
		/// </summary>
		public Action ShotOccured;
		public Action<bool> SetShooting;	
		
		private string FIRST_PERSON_FIRING_DUMMY_NAME = "fire";
		private string SILENCER_DUMMY_NAME = "silencer";
		protected float _lastUpdateTime;
		protected float _damageValue;
		protected float _damageDelta;
		private float _criticalHitChance;
		private float _criticalHitDamageMultiplier;
		private float _criticalHitCooldown;
		private float _criticalHitCooldownTimer;
		private WeaponAnimationPlayer _weaponAnimationPlayer;
		private AccuracyDataSet _accuracyHip, _accuracyZoom;
		/// <summary>
		/// Handlers kept so a later SetDescriptor can detach exactly these before destroying the
		/// old scope.
		/// </summary>
		private Action _scopeShotHandler;
		private Action<bool> _scopeSetShootingHandler;
		
		/// <summary>
		/// Heat in seconds of continuous fire, from 0 up to overheat_time.
		/// </summary>
		protected float _currentHeatTime;
		protected bool _isOverheated;
		protected bool _isShootingStarted;

		public string lid {get; private set;}
		public WeaponType type {get; private set;}
		public GameObject Model {get; private set;}
		public GameObject HudIcon {get; private set;}
		public GameObject HudScope {get; private set;}
		public float timeBeforeReloadOnScope { get; private set; }
		public FireType fireType { get; private set; }
		public float zoomingFov { get; private set; }
		public float headshot_damage_multiplier { get; private set; }
		public float crosshairWander { get; private set; }
		public AccuracyDataSet Accuracy { get; private set; }
		public float overheat_time { get; private set; }
		public float cooling_time {get; private set; }
		public float currentHeatTime {get { return _currentHeatTime; }}
		public float fireRateUpgradeCoeff {get; private set;}
		public bool zoomMode { get; private set; }
		public Transform bulletDummyTransform { get { return _firingDummy; }}
		public bool have_scope { get; private set; } 

		protected override void Awake()
		{
			base.Awake();

			GameMessenger.Get<MessageViewChangeFinished> ().Subscribe(this);
			GameMessenger.Get<MessageViewChangeStarted> ().Subscribe(this);

			// A transparency controller is added in every Awake, so each weapon instance carries
			// its own.
			gameObject.AddComponent<PlayerWeaponTransparencyController>();
		}

		protected override void Start()
		{
			base.Start();

			if(muzzleEffect != null)
			{
				muzzleEffect.SetLayer(LayerMask.NameToLayer("Ally"));
			}
		}

		protected override void OnDestroy()
		{
			GameMessenger.Get<MessageViewChangeFinished> ().Unsubscribe(this);
			GameMessenger.Get<MessageViewChangeStarted> ().Unsubscribe(this);
			
			base.OnDestroy();
		}

		public virtual void SetDescriptor(PlayerWeaponDescriptor descriptor)
		{
			_accuracyHip = descriptor.accuracy_data_set_hip;
			_accuracyZoom = descriptor.accuracy_data_set_zoom;
			Accuracy = _accuracyHip;

			lid = descriptor.lid;
			
			float fireRate = descriptor.fire_rate;
			float fireRateRefValue = (descriptor.Ref as PlayerWeaponRef).fire_rate;
			// Ratio of the current fire rate to the reference value; for example, 12 against a
			// reference of 10 gives 1.2.
			fireRateUpgradeCoeff = fireRate / fireRateRefValue;

			if(HudIcon != null)
			{
				DestroyImmediate(HudIcon);
			}

			if(!string.IsNullOrEmpty(descriptor.icon_hud))
			{
				HudIcon = Utils.LoadAndInstantiate(descriptor.icon_hud);
			}
			else
			{
				// An empty placeholder named after the descriptor id ensures that HudIcon is set
				// after every call.
				HudIcon = new GameObject(descriptor.id + "_hud");
			}

			HudIcon.SetActive(false);

			if(HudScope != null)
			{
				ShotOccured -= _scopeShotHandler;
				SetShooting -= _scopeSetShootingHandler;
				DestroyImmediate(HudScope);
			}

			HudScope = Utils.LoadAndInstantiate(descriptor.hud_scope);

			// A zoom slider is added only when the descriptor has a zoom range (zooming_fov
			// differs from zooming_fov_max) and a slider prefab path.
			if(descriptor.zooming_fov != descriptor.zooming_fov_max && !string.IsNullOrEmpty(descriptor.prefab_slider))
			{
				var sliderPrefab = Utils.LoadAndInstantiate(descriptor.prefab_slider);
				Utils.PlaceUnder(sliderPrefab, HudScope.transform);
				sliderPrefab.transform.localPosition = Vector3.zero;
				sliderPrefab.transform.localRotation = Quaternion.identity;
				sliderPrefab.transform.localScale = Vector3.one;

				HUDTelescopicSlider slider = HudScope.GetComponentInChildren<HUDTelescopicSlider>();
				if(slider != null)
				{
					slider.Init(descriptor.zooming_fov, descriptor.zooming_fov_max, descriptor.fake_zooming_fov_min_multiplier, descriptor.fake_zooming_fov_max_multiplier);
				}
			}

			HudScope.SetActive(false);

			ShootingScopeBehaviour scopeShooting = HudScope.GetComponent<ShootingScopeBehaviour>();
			if(scopeShooting != null)
			{
				// The start delay is the larger of the configured delay and the time to fill all
				// charges; for example, 4 charges at 2 per second against a delay of 0.5 gives 2.
				scopeShooting.Init(descriptor.fire_type, fireRate, Mathf.Max(descriptor.delay_before_start_shooting,
					descriptor.charges_per_second > 0 ? descriptor.max_charges / descriptor.charges_per_second : 0));
				// Lambdas read zoomMode when invoked, so the scope always gets the current zoom
				// state.
				_scopeShotHandler = () => scopeShooting.ShotOccured(zoomMode);
				ShotOccured += _scopeShotHandler;
				_scopeSetShootingHandler = (bool isShooting) => scopeShooting.SetShooting(isShooting, zoomMode);
				SetShooting += _scopeSetShootingHandler;
			}

			have_scope = descriptor.have_scope;

			// The weapon's own object is the model, reset onto the player controller at zero local
			// offset and rotation.
			Model = gameObject;
			Model.layer = LayerMask.NameToLayer("Ally");
			Model.transform.parent = GameplayController.PlayerController.transform;
			Model.transform.localPosition = Vector3.zero;
			Model.transform.localRotation = Quaternion.identity;

			shotInterval = Utils.GetShotInterval(fireRate);
			reloadTime = descriptor.reload_time;
			dispersion = Accuracy.dispersion;
			_ammoProvider = new AmmoDurableProvider(descriptor.clip_size, descriptor.clip_size == 0);
			bulletsPerShot = descriptor.bullets_per_shot;
			bulletsInBurst = descriptor.bullets_in_burst;
			fireType = descriptor.fire_type;
			silenced = descriptor.silenced;
			type = descriptor.type;
			crosshairWander = descriptor.crosshair_wander;
			
			// Only burst weapons keep bullets_in_burst; every other fire type fires one bullet per
			// burst.
			if (fireType != FireType.burst)
			{
				bulletsInBurst = 1;
			}
			
			_damageDelta = descriptor.damage_delta;
			_damageValue = descriptor.damage_value;
			
			// Template whose damage and critical fields ModifyDamage recomputes on every hit.
			_damage = new Destructible.DamageDescription(
				descriptor.damage_value,
				descriptor.human_multiplier,
				descriptor.turrets_multiplier,
				descriptor.explosives_multiplier,
				descriptor.damage_value,
				descriptor.is_stun, 
				false);

			zoomingFov = descriptor.zooming_fov;
			projectileSpeed = descriptor.bullet_speed;
			timeBeforeReloadOnScope = descriptor.timeBeforeReloadOnScope;

			overheat_time = descriptor.overheat_time;
			cooling_time = descriptor.cooling_time;
			_currentHeatTime = 0f;
			_isOverheated = false;
			// Reset here so the first UpdateHeat step does not count time from before this
			// descriptor was applied.
			_lastUpdateTime = Time.timeSinceLevelLoad;

			_criticalHitChance = descriptor.crit_chance;
			_criticalHitDamageMultiplier = descriptor.crit_damage_multiplier;
			_criticalHitCooldown = descriptor.crit_cooldown;
			_criticalHitCooldownTimer = 0f;

			headshot_damage_multiplier = descriptor.headshot_damage_multiplier;

			_firingDummy = FindDummyInTransform(Model.transform, FIRST_PERSON_FIRING_DUMMY_NAME);

			if(silenced && !string.IsNullOrEmpty(descriptor.prefab_silencer))
			{
				AssingSilencer(descriptor.prefab_silencer);
			}			
			
			// All three sound IDs are required, although only one of the two shoot sounds is
			// initialised below.
			Assertion.Check(!string.IsNullOrEmpty(descriptor.silenced_shoot_sound_id), "Cannot find sound path for player weapon silenced shoot sound");
			Assertion.Check(!string.IsNullOrEmpty(descriptor.shoot_sound_id), "Cannot find sound path for player weapon shoot sound");
			Assertion.Check(!string.IsNullOrEmpty(descriptor.reload_sound_id), "Cannot find sound path for player weapon reload shoot sound");
			
			if (descriptor.silenced)
			{
				InitSound(descriptor.silenced_shoot_sound_id);
			}
			else
			{
				InitSound(descriptor.shoot_sound_id);
			}
			
			InitReloadSound(descriptor.reload_sound_id);

			if(weaponAnimatedObject != null)
			{
				_weaponAnimationPlayer = new WeaponAnimationPlayer(weaponAnimatedObject);
			}
		}

		private void AssingSilencer(string prefabPath)
		{
			// The prefab is instantiated under the model's "silencer" dummy at zero local position
			// and rotation.
			UnityEngine.Object prefab = Utils.Load(prefabPath);
			GameObject silencerWithMuzzle = Utils.Instantiate(prefab);
			Transform silencerDummy = FindDummyInTransform(Model.transform, SILENCER_DUMMY_NAME);
			silencerWithMuzzle.transform.parent = silencerDummy;
			silencerWithMuzzle.transform.localPosition = Vector3.zero;
			silencerWithMuzzle.transform.localRotation = Quaternion.identity;
		}

		protected override void Update()
		{
			base.Update();

			UpdateCriticalHitTimer ();
			UpdateHeat ();
		}

		protected void UpdateCriticalHitTimer()
		{		
			// Counts down toward zero and may end slightly below it; critical hits are allowed
			// once it is zero or less.
			if (_criticalHitCooldownTimer > 0f)
			{
				_criticalHitCooldownTimer -= Time.deltaTime;
			}
		}

		protected virtual void UpdateHeat ()
		{
			// A non-positive overheat_time disables heat entirely.
			if (overheat_time <= 0)
			{
				return;
			}

			// Elapsed level time since the last call; the timestamp advances only while heat is
			// enabled.
			float dt = Time.timeSinceLevelLoad - _lastUpdateTime;

			// Heats up at one unit per second while firing. Once overheated, it keeps cooling even
			// if the trigger is held, until heat reaches 0 and clears the flag.
			if (!_isOverheated && _isShootingStarted)
			{
				_currentHeatTime += dt;
				if (_currentHeatTime > overheat_time)
				{
					_currentHeatTime = overheat_time;
					_isOverheated = true;
				}
			}
			else
			{
				// Cools at overheat_time/cooling_time per second, so a full cool-down takes
				// cooling_time; for example, 3 over 6 gives 0.5 per second and reaches 0 in 6
				// seconds.
				_currentHeatTime -= dt * (overheat_time / cooling_time);
				if (_currentHeatTime < 0)
				{
					_currentHeatTime = 0;
					_isOverheated = false;
				}
			}
			_lastUpdateTime = Time.timeSinceLevelLoad;
		}

		public virtual void StopFiring()
		{
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		public void CorrectDispersion(float newDispersion)
		{
			// Adds the correction and clamps it between the current set's base and maximum
			// dispersion; for example, 1 + 0.5 with a maximum of 1.2 gives 1.2.
			dispersion = Mathf.Clamp (dispersion + newDispersion, Accuracy.dispersion, Accuracy.maxDispersion);
		}	

		public bool IsOverheated()
		{
			return _isOverheated;
		}

		public virtual void SetShootingState(bool shooting)
		{		
			if(SetShooting != null)
			{
				SetShooting(shooting);
			}
			
			// This flag is what UpdateHeat reads to decide whether to heat or cool.
			_isShootingStarted = shooting;
		}

		public virtual bool CheckPossibilityForStartShot()
		{
			return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
		}
	
		protected override Vector3 firingPosition
		{
			get 
			{ 
				return Camera.main.transform.position; 
			}
		}

		protected override Vector3 visualPosition
		{
			get 
			{
				if(zoomMode)
				{
					// When zoomed, the visual origin is the screen point horizontally centred and
					// half a screen height below the bottom edge, at the near clip plane.
					Vector3 pos = new Vector3(Screen.width * 0.5f, -Screen.height*0.5f, Camera.main.nearClipPlane);
					return Camera.main.ScreenToWorldPoint(pos);
				}
				else
				{
					return base.visualPosition;
				}
			}
		}
		
		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			base.MakeShot(dir, damageMultiplier);
		}

		protected override Destructible.DamageDescription ModifyDamage(Destructible.DamageDescription damageDescription, float distance)
		{
			_damage.critical = false;
			// Per-bullet damage is the full value split across bulletsPerShot, then scaled by a
			// random factor in [1 - delta, 1 + delta]. For example, 90 over 3 bullets with delta
			// 0.1 gives 27 to 33.
			_damage.damage = _damageValue / (float)bulletsPerShot;
			float deltaRandomDamage = 1.0f + UnityEngine.Random.Range(-_damageDelta, _damageDelta);
			_damage.damage *= deltaRandomDamage;
			
			// Hits farther than 1000 units deal no damage.
			if (distance > 1000.0)
			{
				_damage.damage = 0;
			}
			
			if (_criticalHitCooldownTimer <= 0)
			{
				// crit_chance is compared against a roll from 0 to 100, so it acts as a
				// percentage; a critical hit multiplies damage and restarts the cooldown.
				float randomChance = UnityEngine.Random.Range(0.0f, 100.0f);
				if (randomChance < _criticalHitChance)
				{
					_damage.critical = true;
					_damage.damage *= _criticalHitDamageMultiplier;
					_criticalHitCooldownTimer = _criticalHitCooldown;
				}
			}
			
			
			return _damage;
		}

		protected override DamageResult Damage(Zenmetor.Destructible.Hitable hitable, float distance, UnityEngine.Vector3 hitPoint)
		{
			// Updates the shared _damage template before copying its values into the per-hit
			// description.
			_damage = ModifyDamage( _damage, distance );
			Destructible.ProjectileDamageDescription description = new Destructible.ProjectileDamageDescription(
				_damage.damage,
				_damage.human_multiplier,
				_damage.turrets_multiplier,
				_damage.explosives_multiplier,
				_damage.stun,
				_damage.critical,
				hitPoint - firingPosition,
				hitPoint,
				impactForceFactor);

			return hitable.destructible.ReceiveDamage (this, description, hitable);
		}

		protected override void OccureShot()
		{
			base.OccureShot();
			// Sent after the base shot bookkeeping, with the weapon's current ammo and capacity.
			GameMessenger.Get<MessageAmmoChanged>().Send(this, this.ammo, ammoCapacity);

			if (_weaponAnimationPlayer != null)
			{
				_weaponAnimationPlayer.Play(WeaponAnimationPlayer.State.Shoot, shotInterval);
			}

			if(ShotOccured != null)
			{
				ShotOccured();
			}
		}

		public virtual void OnViewChangeFinished(ViewType viewType)
		{
			// Zoom mode turns on only once the zoom view change has finished, but it turns off as
			// soon as a change to any other view starts.
			if(viewType == ViewType.FirstPersonZooming)
			{
				zoomMode = true;
				ChangeAccuracySet(_accuracyZoom);
			}
		}

		public virtual void OnViewChangeStarted(ViewType viewType)
		{
			if(viewType != ViewType.FirstPersonZooming)
			{
				zoomMode = false;
				ChangeAccuracySet(_accuracyHip);
			}
		}

		void ChangeAccuracySet(AccuracyDataSet accuracy)
		{
			Accuracy = accuracy;
			// Accuracy is always stored, but dispersion reset and the accuracy message happen only
			// when this is the owner's current weapon.
			if(owner != null && ReferenceEquals(this, (owner as PlayerUnit).weaponBehaviour.weapon))
			{
				dispersion = Accuracy.dispersion;
				GameMessenger.Get<MessageAccuracyDataSetChanged>().Send(Accuracy);
			}
		}

		protected override bool CanPlayMuzzleEffect()
		{
			// No muzzle effect is shown while zoomed.
			return !zoomMode;
		}

		public override bool CheckShotAbility()
		{
			return _ammoProvider.AnyAmmoLeft() && !IsOverheated();
		}
	}
}
