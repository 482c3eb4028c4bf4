/*
 * Runs one turret unit. InitByRef copies the ref's stats into health, weapon, the animation model
 * and a new sound model. Activate subscribes to messages and builds a state machine chosen by the
 * ref's enemy class, so InitByRef must run first. Player node changes and the start of the final
 * sequence arrive as messages and go on to that machine as events. WakeUp, at most once per
 * activation, makes the gun damageable and sends Alerted. _currentPlayerNodePos is shared between
 * the node-change handler and the targeter delegate given to the machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
public class SentryGun : Unit, Message.ISubscriber, MessageFinalSequence.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber, IActorWithName, IActorPlaceable, ICoroutineRunner
{
	/// <summary>
	/// Placement helper made with the unit: Awake binds it to this unit, Activate and Deactivate
	/// notify it, and OnDestroy cleans it up.
	/// </summary>
	private readonly NodePlacingBehaviour _placingBehaviour=new NodePlacingBehaviour();
	public INodePlacingBehaviour placingBehaviour { get{return _placingBehaviour;} }
	
	/// <summary>
	/// Null until Activate builds it and again after Deactivate; the null checks below decide
	/// whether events can be sent.
	/// </summary>
	private StateMachine.IStateMachine _stateMachine;
	private ISentryGunSoundModel _soundModel;
	
	private SentryGunRef _sentryGunRef;

	public GizmoTrigger DamageGizmo;
	public SentryGunWeapon_Base Weapon;
	
	public SentryGunModel Model;
	public float StationaryWeaponHeight;

	/// <summary>
	/// Cached position of the player's node; Vector3.zero marks it as unknown, so
	/// PlayerNodeTargeter then reads the protagonist's current node.
	/// </summary>
	private Vector3 _currentPlayerNodePos=Vector3.zero;

	public string NameLid
	{
		get {return "LID_SENTRY_GUN";}
	}
		
	public override void InitByRef(Model.DefensiveUnitRef unitRef)
	{
		// The cast gives null for any other ref type, which the assertion then reports.
		_sentryGunRef=unitRef as Zenmetor.ContractKiller3.Model.SentryGunRef;
		Assertion.Check(_sentryGunRef!=null, "Attempting to initalize SentryGun with an invalid ref");
		
		base.InitByRef(_sentryGunRef);
		
		destructible.maxHP=_sentryGunRef.health;
	
		Weapon.Init(_sentryGunRef);
		Weapon.owner = this;
		
		Model.SetParameters(_sentryGunRef.spinup_time);
	
		_soundModel=new SentryGunSoundModel(_sentryGunRef);
	}
	
	/// <summary>
	/// This and the next property are true only once WakeUp has alerted the gun in the current
	/// activation.
	/// </summary>
	public override bool IsCountedForFrontlinePopulation
	{
		get { return WasAlerted; }
	}
	
	public override bool IsAcceptingStickyGrenade
	{
		get { return WasAlerted; }
	}
	
	public override bool IsHuman
	{
		get { return false; }
	}
	
	public bool WasAlerted
	{
		get;
		private set;
	}
	
	protected override void Awake()
	{
		base.Awake();
		_stateMachine=null;

		_placingBehaviour.Init(this);
	}
	
	protected override void OnDestroy()
	{
		// Deactivate is called only while a machine exists, that is between Activate and
		// Deactivate.
		if(_stateMachine!=null)
		{
			Deactivate();
		}

		_placingBehaviour.Cleanup();
		
		if (_soundModel!=null)
		{
			_soundModel.Dispose();
		}
		
		base.OnDestroy();
	}

	public override void Activate()
	{
		base.Activate();

		_placingBehaviour.OnUnitActivate();
		// Clearing the cache makes the first targeter call read the protagonist's node again.
		_currentPlayerNodePos=Vector3.zero;

		GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
		GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		
		WasAlerted=false;
		
		// The gun takes no damage until WakeUp enables the destructible.
		destructible.enabled=false;
		
		_soundModel.Position=transform.position;
		
		// "sentry_gun" builds the minigun machine, which also gets the player's aim-point
		// targeter; "sentry_gun_rt" builds the rocket machine with the node targeter only.
		switch(_sentryGunRef.enemyClass)
		{
		case "sentry_gun":
			_stateMachine=new SentryGunStateMachine_MinigunType(Model, _soundModel, PlayerNodeTargeter, GameplayController.PlayerController.AimpointTargeter, _sentryGunRef, Weapon, this);
			break;
		case "sentry_gun_rt":
			_stateMachine=new SentryGunStateMachine_RocketType(Model, _soundModel, PlayerNodeTargeter, _sentryGunRef, Weapon, this);
			break;
		}
		
		_stateMachine.Start();
	}
	
	public override void Deactivate()
	{
		if (_stateMachine!=null)
		{
			_stateMachine.Stop();
			_stateMachine=null;
		}

		// Drops both message subscriptions made in Activate.
		GameMessenger.UnsubscribeFromAll(this);
		_placingBehaviour.OnUnitDeactivate();

		base.Deactivate();
	}

	private void LateUpdate()
	{
		LateUpdateQue();
	}
	
	public override void Destruct(Destructible.IWeapon weapon, Destructible.DamageDescription damage, Destructible.Hitable hitable)
	{
		LoggerSingleton<SentryGunLogger>.Info("Sentry gun is destroyed!");
		// Killed reaches the machine before base destruction runs, and afterwards the destructible
		// is switched off again.
		if (_stateMachine!=null)
		{
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.Killed>.Instance);
		}
		
		base.Destruct(weapon, damage, hitable);
		destructible.enabled=false;
	}

	protected override void Update()
	{
		base.Update();

		// Pressing U sends Killed to the running machine.
		if (Input.GetKeyDown(KeyCode.U))
		{
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.Killed>.Instance);
		}
	}
	
	/// <summary>
	/// Passed to the machines as a delegate, so each call returns the latest cached node. Example:
	/// once OnPlayerNodeChangeStarted stores the new node, later calls return that node's position
	/// without querying the protagonist.
	/// </summary>
	private Vector3 PlayerNodeTargeter()
	{
		if(_currentPlayerNodePos==Vector3.zero)
		{
			_currentPlayerNodePos=GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.transform.position;
		}

		return _currentPlayerNodePos;
	}

	public void OnPlayerNodeChangeStarted(PlayerNode node)
	{
		// Stores the node the player is moving to, then sends LostTarget so the active state can
		// turn toward it.
		_currentPlayerNodePos=node.transform.position;
		
		if (_stateMachine!=null)
		{
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.LostTarget>.Instance);
		}
	}
	
	public void OnFinalSequence(MessageFinalSequence.Type messageType)
	{
		// Only the Started phase of the final sequence is forwarded.
		if (messageType==MessageFinalSequence.Type.Started)
		{
			if (Model!=null)
			{
				_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.FinalSequenceState>.Instance);
			}
		}
	}
	
	public void WakeUp()
	{
		// Stays asleep while the player's destination node has a greater Frontline than this gun's
		// node. Example: a destination of 3 against a gun at 2 returns here.
		if (GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode.Frontline>placingBehaviour.CurrentNode.Frontline)
		{
			return;
		}
		
		// WasAlerted limits the wake-up to once; later calls do nothing until Activate resets it.
		if (!WasAlerted && _stateMachine!=null)
		{
			destructible.enabled=true;
			WasAlerted=true;
			_stateMachine.TriggerEvent(BaseEvent<SentryGunEvents.Alerted>.Instance);
			GameMessenger.Get<MessageUnitAlertStateActivated>().Send(this);
		}
	}

	/// <summary>
	/// Let the states run coroutines on this MonoBehaviour. StopAllCoroutines stops every coroutine
	/// on the unit, not only those of one state.
	/// </summary>
	Coroutine ICoroutineRunner.StartCoroutine(IEnumerator coroutine) { return StartCoroutine(coroutine); }
	void ICoroutineRunner.StopAllCoroutines() { StopAllCoroutines(); }	
}
}
