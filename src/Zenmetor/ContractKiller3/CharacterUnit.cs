/*
 * Base for character units that are composed of separate behaviours for animation, motion,
 * crouching, covering, weapon, aiming, shooting, destruction and traveling, and that present them
 * through the character and actor interfaces. Awake builds them, with subclasses supplying most
 * through the abstract factory methods. Activate initializes them against this unit in a fixed
 * order after the base activation, and Deactivate cleans them up in exactly the reverse order
 * before the base deactivation.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
	public abstract class CharacterUnit : Unit, ICharacterAnimation, ICharacterCrouching, ICharacterMotion, ICharacterWeapon,
		ICharacterShooting, ICharacterCovering, IActorTraveler, IActorLooking
	{
		/// <summary>
		/// Serialized so its settings come from the inspector; unlike the other behaviours it is
		/// not created in Awake.
		/// </summary>
		[SerializeField]
		private AnimationBehaviour _animationBehaviour = new AnimationBehaviour();

		private CharacterMotionBehaviour _motionBehaviour;
		private CoveringBehaviour _coveringBehaviour;
		private CrouchingBehaviour _crouchingBehaviour;
		private CharacterWeaponBehaviour _weaponBehaviour;
		private CharacterAimingBehaviour _aimingBehaviour;
		private CharacterShootingBehaviour _shootingBehaviour;
		private DestructionBehaviour _destructionBehaviour;
		private ITravelingBehaviour _travelingBehaviour;
		private IRootMotion _rootMotion;

		public AnimationBehaviour animationBehaviour { get { return _animationBehaviour; } }
		public CrouchingBehaviour crouchingBehaviour { get { return _crouchingBehaviour; } }
		public CharacterMotionBehaviour motionBehaviour { get { return _motionBehaviour; } }
		/// <summary>
		/// The explicit interface implementations return the same instances typed as the
		/// interfaces.
		/// </summary>
		IMotionBehaviour IActorMotion.motionBehaviour { get { return _motionBehaviour; } }
		public IRootMotion rootMotion { get { return _rootMotion; } }
		public CharacterWeaponBehaviour weaponBehaviour { get { return _weaponBehaviour; } }
		IWeaponBehaviour IActorWeapon.weaponBehaviour { get { return _weaponBehaviour; } }
		public CharacterShootingBehaviour shootingBehaviour { get { return _shootingBehaviour; } }
		IShootingBehaviour IActorShooting.shootingBehaviour { get { return _shootingBehaviour; } }
		public CoveringBehaviour coveringBehaviour { get { return _coveringBehaviour; } }
		public ITravelingBehaviour travelingBehaviour { get { return _travelingBehaviour; } }
		/// <summary>
		/// The aiming behaviour serves as the looking behaviour, which shooting uses for its fire
		/// direction.
		/// </summary>
		public ILookingBehaviour lookingBehaviour { get { return _aimingBehaviour; } }

		protected override void Awake()
		{
			// Null when the object has no RootMotionBehaviour component.
			_rootMotion = GetComponent<RootMotionBehaviour>();
			_motionBehaviour = new CharacterMotionBehaviour();
			_coveringBehaviour = new CoveringBehaviour();
			_crouchingBehaviour = CreateCrouchingBehaviour();
			_weaponBehaviour = CreateCharacterWeaponBehaviour();
			_aimingBehaviour = CreateAimingBehaviour();
			_shootingBehaviour = CreateShootingBehaviour();
			_destructionBehaviour = CreateCharacterDestructionBehaviour();
			_travelingBehaviour = CreateTravelingBehaviour();
			// Created before base Awake, so they already exist if the base reaches them through
			// these properties.
			base.Awake();
		}

		public override void Activate()
		{
			base.Activate();
			_animationBehaviour.Init(this);
			_motionBehaviour.Init(this);
			_crouchingBehaviour.Init(this);
			_coveringBehaviour.Init(this);
			_weaponBehaviour.Init(this);
			_aimingBehaviour.Init(this);
			// Shooting is initialized after weapon and aiming, which its Init reads from this
			// unit.
			_shootingBehaviour.Init(this);
			_destructionBehaviour.Init(this);
		}

		public override void Deactivate()
		{
			_destructionBehaviour.Cleanup();
			_shootingBehaviour.Cleanup();
			_aimingBehaviour.Cleanup();
			_weaponBehaviour.Cleanup();
			_coveringBehaviour.Cleanup();
			_crouchingBehaviour.Cleanup();
			_motionBehaviour.Cleanup();
			_animationBehaviour.Cleanup();
			base.Deactivate();
		}

		protected abstract CharacterAimingBehaviour CreateAimingBehaviour();
		protected abstract DestructionBehaviour CreateCharacterDestructionBehaviour();
		protected abstract CharacterShootingBehaviour CreateShootingBehaviour();
		protected abstract CharacterWeaponBehaviour CreateCharacterWeaponBehaviour();
		protected abstract ITravelingBehaviour CreateTravelingBehaviour();
		protected abstract CrouchingBehaviour CreateCrouchingBehaviour();
	}
}
