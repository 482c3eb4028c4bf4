/*
 * Player character unit. It provides player-specific aiming, shooting, weapon, destruction,
 * traveling and crouching behaviours through the factory overrides. It also owns four more
 * behaviours: a serialized throwing behaviour and three that Awake creates. Activate initialises
 * all four with this unit and sets a received-damage curve on the PlayerDestructible:
 * pvp_damage_curve from the reference data in PvP, the mission's own curve otherwise. Deactivate
 * cleans up all four and clears them. OnDestroy does the same with null checks, so it is harmless
 * after Deactivate. Damage dealt by units other than the player is reported to analytics.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Runtime.CompilerServices;
	using UnityEngine;

	using Zenmetor.ContractKiller3.AI.Humanoid;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.Actor;
	using Zenmetor.CharacterActor;
	using Zenmetor.Destructible;

	public class PlayerUnit : CharacterUnit
	{
		[SerializeField]
		private PlayerThrowingBehaviour _throwingBehaviour;

		private PlayerNodeArrivalBehaviour _nodeArrivalBehaviour;
		private PlayerLeaveNodeBehaviour _leaveNodeBehaviour;
		private PlayerReactionBehaviour _reactionBehaviour;



		public PlayerThrowingBehaviour			throwingBehaviour
		{
			get
			{
				return _throwingBehaviour;
			}
		}

		public PlayerNodeArrivalBehaviour nodeArrivalBehaviour
		{
			get
			{
				return _nodeArrivalBehaviour;
			}
		}

		public PlayerLeaveNodeBehaviour leaveNodeBehaviour
		{
			get
			{
				return _leaveNodeBehaviour;
			}
		}

		public PlayerReactionBehaviour reactionBehaviour
		{
			get
			{
				return _reactionBehaviour;
			}
		}

		protected override void	Awake()
		{
			// These three are created in code before base.Awake runs; the throwing behaviour comes
			// from serialized data instead.
			_nodeArrivalBehaviour = new PlayerNodeArrivalBehaviour();
			_leaveNodeBehaviour = new PlayerLeaveNodeBehaviour();
			_reactionBehaviour = new PlayerReactionBehaviour();
			base.Awake();
		}

		public override void Activate()
		{
			base.Activate();
			_throwingBehaviour.Init(this);
			_nodeArrivalBehaviour.Init(this);
			_leaveNodeBehaviour.Init(this);
			_reactionBehaviour.Init(this);

			CurveRef damageCurve;
			if (PrototypeGame.Mission.IsPVP)
			{
				damageCurve = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.CurveRef>("pvp_damage_curve");
			}
			else
			{
				damageCurve = PrototypeGame.Mission.Ref.player_received_damage_curve_ref;
			}

			// When no curve is found, ReceivedDamageCurve keeps its earlier value, so damage is
			// not curve-scaled unless a curve was set before.
			if (damageCurve != null)
			{
				LoggerSingleton<AppLogger>.Warn("Setting damage curve with id: " + damageCurve.id);
				(destructible as PlayerDestructible).ReceivedDamageCurve = damageCurve.Curve;
			}
		}
		
		public override void	Deactivate()
		{
			_throwingBehaviour.Cleanup();
			_throwingBehaviour = null;
			_nodeArrivalBehaviour.Cleanup();
			_nodeArrivalBehaviour = null;
			_leaveNodeBehaviour.Cleanup();
			_leaveNodeBehaviour = null;
			_reactionBehaviour.Cleanup();
			_reactionBehaviour = null;
			base.Deactivate();
		}
		protected override void OnDestroy ()
		{
			// Null checks are needed because Deactivate may already have cleaned up and cleared
			// these fields.
			if (_throwingBehaviour != null) _throwingBehaviour.Cleanup();
			_throwingBehaviour = null;
			if (_nodeArrivalBehaviour != null) _nodeArrivalBehaviour.Cleanup();
			_nodeArrivalBehaviour = null;
			if (_leaveNodeBehaviour != null) _leaveNodeBehaviour.Cleanup();
			_leaveNodeBehaviour = null;
			if (_reactionBehaviour != null) _reactionBehaviour.Cleanup();
			_reactionBehaviour = null;
			base.OnDestroy ();
		}

		protected override CharacterAimingBehaviour CreateAimingBehaviour()
		{
			return new PlayerAimingBehaviour();
		}

		protected override Zenmetor.CharacterActor.DestructionBehaviour CreateCharacterDestructionBehaviour()
		{
			return new PlayerDestructionBehaviour();
		}

		protected override CharacterShootingBehaviour CreateShootingBehaviour()
		{
			return new PlayerShootingBehaviour();
		}

		protected override Zenmetor.CharacterActor.CharacterWeaponBehaviour CreateCharacterWeaponBehaviour()
		{
			return new PlayerWeaponBehaviour();
		}

		protected override ITravelingBehaviour CreateTravelingBehaviour()
		{
			// Of the factory products shown here, only the traveling behaviour is initialised with
			// this unit inside its factory method.
			PlayerTravelingBehaviour travelBehaviour = new PlayerTravelingBehaviour();
			travelBehaviour.Init(this);
			return travelBehaviour;
		}

		protected override CrouchingBehaviour CreateCrouchingBehaviour()
		{
			return new PlayerCrouchingBehaviour();
		}

		public bool		IsCovering
		{
			get { return coveringBehaviour.IsCovering(); }
		}

		/// <summary>
		/// Always false, so the matching check in PlayerDestructible.ReceiveDamage never blocks
		/// damage.
		/// </summary>
		public bool IgnoreAllDamage
		{
			get
			{
				return false;
			}
		}

		protected override void UnitRecievedDamage(Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			base.UnitRecievedDamage(destructible, weapon, damage, hitable);

			// Adds the raw cover and human components of the description; the run multipliers and
			// the curve change only a local amount in PlayerDestructible, not these fields.
			var amount = damage.cover_damage + damage.human_damage;

			// Only damage from a unit that is not a PlayerUnit is reported, under that unit's
			// configured type; damage from any other kind of owner is not reported.
			if ( weapon.owner is Unit
			     && !( weapon.owner is PlayerUnit ) )
			{
				Env.gameAnalytics.OnPlayerReceivedDamage( ( weapon.owner as Unit ).GetConfigRef().type, amount );
			}
		}
	}
}
