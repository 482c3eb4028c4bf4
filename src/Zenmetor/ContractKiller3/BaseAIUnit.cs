/*
 * Drives an AI enemy unit. InitByRef gathers one or more guard configurations, creates one weapon
 * per configuration and picks one random behaviour variant for each. Activate then builds
 * navigation, targeting, vision and the state machine. After that, game messages, vision
 * detections and damage are turned into state-machine events. A selected index chooses which
 * weapon and settings pair is live, and the unit can cycle through the pairs. InitByRef must run
 * before Activate, and Deactivate undoes Activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class BaseAIUnit : Unit, Message.ISubscriber, MessageAllertingShout.ISubscriber,
    MessageExplosionOccured.ISubscriber, MessageFinalSequence.ISubscriber, MessageShotOccured.ISubscriber,
    MessageUnitBorn.ISubscriber, IActorWithName, INodePlacingBehaviour, IActorPlaceable,
    IAIControllable, ICoroutineRunner
  {
    public static bool ShowDebugInfo = false;

    private static int _nextDebugID;
    /// <summary>
    /// Declared but not read anywhere in this class.
    /// </summary>
    private static BaseAIUnit _whoDrawnTicketsThisFrame;

    public Transform Mount;

    public VisionCone VisionCone;
    private SoundManager.ISoundEffect _hitSound;
    private AITargeter _targeter;

    private List<AIWeapon> _weapon;
    private LaserSight _laserSight;

    private List<AIBehaviourRef> _settings;
    /// <summary>
    /// Index shared by settings and weapon. It is -1 until the first SwitchSchizofrenia call, so
    /// neither property may be read before Activate.
    /// </summary>
    private int _schizophrenia_index;

    /// <summary>
    /// First entry is the unit's own reference; boss types may append further minds.
    /// </summary>
    private List<GuardRef> _configRefs;


    private IStateMachine _stateMachine;

    private AIVision _vision;

    private DestructionBehaviour _destructionBehaviour;
    private ShadowingBehaviour _shadowingBehaviour;

    private string _nameLid = null;

    public SniperAiming SniperAiming;

    private string _myDebugID = "?";

    public string NameLid
    {
      get { return _nameLid; }
    }

    private void CorrectPvPBossSettingsByPlayerStats()
    {
      if (PrototypeGame.Mission != null && PrototypeGame.Mission.pvpBossData != null)
      {
        // Overrides the maxHP taken from the first config. For example, a health of 1000 with a
        // multiplier of 1.5 gives 1500.
        AIBossPVPRef bossPVPRef = _configRefs[0].reference.Get<AIBossPVPRef>("boss_pvp");
        float health = PrototypeGame.Mission.pvpBossData.health;
        destructible.maxHP = health*bossPVPRef.health_multiplier;
      }
    }

    public override void InitByRef(DefensiveUnitRef unitRef)
    {
      base.InitByRef(unitRef);

      _configRefs = new List<GuardRef>();
      _configRefs.Add(unitRef as GuardRef);

      _hitSound = SoundManager.SoundManager.Instance.GetEffect(RefUtils.GetString(Env.play.reference, "hit_enemy_sound_id"));

      // Mind lists are read from index 1 on, so their first name is never looked up here. Names
      // that are not found are skipped.
      if (_configRefs[0].type.Equals("Boss"))
      {
        var minds = PrototypeGame.Mission.Ref.boss_minds;
        for (int i = 1; i < minds.Length; i++)
        {
          var additionalBossMind = unitRef.reference.Find<GuardRef>(minds[i]);
          if (additionalBossMind != null)
            _configRefs.Add(additionalBossMind);
        }
      }

      if (_configRefs[0].type.Equals("BossPVP"))
      {
        // Without mission PvP data, two fixed mind ids are used.
        var minds = (PrototypeGame.Mission == null || PrototypeGame.Mission.pvpBossData == null)
          ? new[] {"boss_pvp_sniper_1", "boss_pvp_assault_1"}
          : PrototypeGame.Mission.pvpBossData.boss_minds;
        Debug.LogWarning("PVP BOSS: "+minds.Length+" minds");
        foreach (var m in minds)
        {
          Debug.LogWarning("bossMind: "+m);
        }
        for (int i = 1; i < minds.Length; i++)
        {
          var additionalBossMind = unitRef.reference.Find<GuardRef>(minds[i]);
          if (additionalBossMind != null)
            _configRefs.Add(additionalBossMind);
        }
      }

      // Every configuration gets a mounted weapon owned by this unit, hidden until
      // SwitchSchizofrenia enables the chosen one.
      _weapon = new List<AIWeapon>();
      foreach (var reference in _configRefs)
      {
        AIWeapon w = WeaponConfigurator.CreateAIWeaponInstance(reference);
        _weapon.Add(w);
        w.MountTo(Mount);
        w.owner = this;
        w.gameObject.SetActive(false);
      }
      destructible.maxHP = _configRefs[0].health;

      _settings = new List<AIBehaviourRef>();

      // One random variant per configuration, so _settings always has as many entries as
      // _configRefs and _weapon.
      foreach (var configRef in _configRefs)
      {
        var variants = configRef.behaviour_list;
        var variant = variants[UnityEngine.Random.Range(0, variants.Length)];
        if (configRef.type.Equals("BossPVP"))
        {
          Debug.LogWarning("selected "+variant+" from "+variants.Length+" variants");
        }
        _settings.Add(configRef.reference.Find<AIBehaviourRef>(variant));
      }

      _schizophrenia_index = -1;

      // Runs after maxHP is set from the config, which it then replaces.
      if (_configRefs[0].type.Equals("BossPVP"))
      {
        CorrectPvPBossSettingsByPlayerStats();
      }

      var guardRef = unitRef as GuardRef;
      VisionCone.SetVisibleParameters(guardRef.vision_cone_length, guardRef.vision_cone_base_width, guardRef.vision_cone_angle);

      // Clearing the head hitable removes the headshot target.
      if (guardRef.headshot_immune)
      {
        (destructible as AIDestructible).HeadHitable = null;
      }
    }

    public string debugID
    {
      get { return _myDebugID; }
    }

    public AIBehaviourRef settings
    {
      get { return _settings[_schizophrenia_index]; }
    }

    public RoomNodes nodes
    {
      get { return roomBehaviour.CurrentRoom.Nodes; }
    }

    public RoomFrontlineController frontlineController
    {
      get { return roomBehaviour.CurrentRoom.FrontlineController; }
    }


    public ICoroutineRunner runner
    {
      get { return this; }
    }

    public IStateMachineEventTriggerer messaging
    {
      get { return _stateMachine; }
    }

    public Actor.INavigation navigation { get; private set; }

    
    public Func<Vector3> protagonistTargeter { get; private set; }
    public Func<Vector3> protagonistLookAtTargeter { get; private set; }


    public TicketSystem ticketSystem
    {
      get { return roomBehaviour.CurrentRoom.TicketSystem; }
    }

    public IHumanoidModel model { get; private set; }

    public AIWeapon weapon
    {
      get { return _weapon[_schizophrenia_index]; }
    }

    public SniperAiming sniperAiming
    {
      get { return SniperAiming; }
    }

    public bool isSchizophreniaAvailable
    {
      // True only when more than one configuration was loaded.
      get { return _settings.Count > 1; }
    }

    public bool TrySwitchingSchizophrenia()
    {
      if (isSchizophreniaAvailable)
      {
        // Cycles through the pairs, wrapping around. With three configs, index 2 goes to 0.
        int newIndex = (_schizophrenia_index + 1)%_configRefs.Count;
        SwitchSchizofrenia(newIndex);
        return true;
      }

      return false;
    }

    protected override void Awake()
    {
      // Letters are assigned in creation order across all instances: the first unit gets A, the
      // second B.
      _myDebugID = string.Format("{0}", (char) ('A' + _nextDebugID++));

      name = name + "_" + _myDebugID;
      _destructionBehaviour = new AIUnitDestructionBehaviour();
      _shadowingBehaviour = new ShadowingBehaviour();
      _shadowingBehaviour.Init(this);
      _stateMachine = null;

      // The handler can fire while the unit is inactive, so the model and the state machine are
      // both null-checked.
      destructible.receiveDamageEvent +=
        (destructible1, weapon, description, hitable) =>
        {
          if (model != null)
            model.Hit();

          if (_stateMachine != null)
          {
            _stateMachine.TriggerEvent(DamageReceived.Instance);
          }
        };


      base.Awake();
    }

    private void Start()
    {
      _destructionBehaviour.Init(this);
    }

    /// <summary>
    /// Hides and ends reloading on the previous weapon, if any, then shows, remounts and aims the
    /// new one at the protagonist. Aiming mode is on only for a sniper behaviour using an
    /// assault-rifle grip. Needs model to be set already.
    /// </summary>
    private void SwitchSchizofrenia(int newIndex)
    {
      if (_schizophrenia_index >= 0)
      {
        _weapon[_schizophrenia_index].gameObject.SetActive(false);
        _weapon[_schizophrenia_index].FinishReloading();
      }

      _schizophrenia_index = newIndex;

      _weapon[_schizophrenia_index].gameObject.SetActive(true);
      _weapon[_schizophrenia_index].MountTo(Mount);
      _weapon[_schizophrenia_index].TargetDestructible = GameplayController.PlayerController.Protagonist.destructible;
      _weapon[_schizophrenia_index].FinishReloading();
      bool aiming = (settings.behaviour_type == AIBehaviourRef.BehaviourType.sniper) &&
                    (settings.weapon_grip == WeaponGrip.AssaultRifle);
      model.ReInit(settings.weapon_grip, aiming);
    }

    public override void Activate()
    {
      // A non-null state machine marks an active unit, so a second activation is refused.
      if (_stateMachine != null)
      {
        LoggerSingleton<Zenmetor.ContractKiller3.StateMachine.Logger>.Error("attempting to activate unit second time. check activation logic");
        return;
      }
      base.Activate();

      destructible.Heal(destructible.maxHP);
      // These five subscriptions are dropped together by UnsubscribeFromAll in Deactivate.
      GameMessenger.Get<MessageShotOccured>().Subscribe(this);
      GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
      GameMessenger.Get<MessageExplosionOccured>().Subscribe(this);
      GameMessenger.Get<MessageAllertingShout>().Subscribe(this);
      GameMessenger.Get<MessageFinalSequence>().Subscribe(this);

      Assertion.Check(CurrentNode != null, "CurrentNode shall be set before activation");
      navigation = new Actor.Navigation(roomBehaviour.CurrentRoom.RoomToNav, roomBehaviour.CurrentRoom.NavToRoom);

      transform.position = CurrentNode.transform.position;
      transform.forward = CurrentNode.transform.forward;

      // Model must be assigned before SwitchSchizofrenia, which calls model.ReInit.
      model = GetComponent<HumanoidModelMB>().HumanoidModel;
      SwitchSchizofrenia(0);

      // Scale is drawn from the active settings, so it must come after the first switch.
      transform.localScale = UnityEngine.Random.Range(settings.model_scale_min, settings.model_scale_max)*Vector3.one;

      _targeter = new AITargeter();
      _targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model.position);

      // Snipers aim straight at the player's aim point. Others use the smoothed targeter, or zero
      // once it has been cleared.
      protagonistTargeter = delegate()
                              {
                                if (settings.behaviour_type == AIBehaviourRef.BehaviourType.sniper)
                                {
                                  return GameplayController.PlayerController.AimpointTargeter();
                                }
                                return _targeter != null ? _targeter.targeterFunc() : Vector3.zero;
                              };
      // A moving player is tracked like an aim target. A stationary one is looked at through their
      // current node position, with zero and an error log if there is no node.
      protagonistLookAtTargeter = delegate()
      {
        if (GameplayController.PlayerController.IsPlayerMoving())
        {
          return protagonistTargeter();
        }
        var node = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
        if (node != null)
          return node.transform.position;
        LoggerSingleton<Zenmetor.ContractKiller3.StateMachine.Logger>.Error("AI unit can not target player - player's state is invalid");
        return Vector3.zero;
      };

      _vision = new AIVision(VisionCone, roomBehaviour.CurrentRoom.UnitController);
      _vision.NewObjectDetected += _vision_NewObjectDetected;
      // The state machine is created last, once navigation, model, targeters and vision exist.
      _stateMachine = new AIUnitStateMachine(this);
      _stateMachine.Start();

      _shadowingBehaviour.OnUnitActivate();
      
      AssignName();
    }

    /// <summary>
    /// Only player units and corpses raise events; other detected objects are ignored.
    /// </summary>
    void _vision_NewObjectDetected(GameObject obj)
    {
      if (obj.GetComponent<PlayerUnit>() != null)
      {
        _stateMachine.TriggerEvent(SpottedEnemy.Instance);
      }
      else if (obj.GetComponent<CorpseActor>() != null)
      {
        _stateMachine.TriggerEvent(SpottedCorpse.Instance);
      }
    }

    /// <summary>
    /// Every weapon, including the selected one, ends up inactive until the next
    /// SwitchSchizofrenia.
    /// </summary>
    public void RemountWeapons()
    {
      foreach (var w in _weapon)
      {
        w.MountTo(Mount);
        w.owner = this;
        w.gameObject.SetActive(false);
      }
    }

    public override void Deactivate()
    {
      if (_stateMachine == null)
      {
        return;
      }

      // Releasing the node clears its occupied flag before all runtime state is dropped.
      _stateMachine.Stop();
      PlaceOnNode(null);
      _stateMachine = null;
      navigation = null;
      _vision = null;
      _targeter = null;
      model = null;
      GameMessenger.UnsubscribeFromAll(this);
      base.Deactivate();
    }

    protected override void OnDestroy()
    {
      // A unit destroyed while active is deactivated first, so its node and subscriptions are
      // released.
      if (_stateMachine != null)
      {
        Deactivate();
      }
      _destructionBehaviour.Cleanup();
      base.OnDestroy();
    }

    protected override void Update()
    {
      base.Update();
      // Vision and targeter are null while inactive, so no per-frame work happens then.
      if (_vision != null)
      {
        _vision.UpdateVision();
      }

      if (_targeter != null)
      {
        _targeter.Update(GameplayController.PlayerController.AimpointTargeter(), model.position);
      }
    }

    protected override void UnitRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
    {
      base.UnitRecievedDamage(destructible, weapon, damage, hitable);
      var tookDamageEvent = new TookDamage();
      // Portion of health left; for example, 30 of 120 gives 0.25.
      tookDamageEvent.hpPortionLeft = destructible.hp / destructible.maxHP;
      _stateMachine.TriggerEvent(tookDamageEvent);
      _hitSound.Play();
    }

    public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
    {
      base.Destruct(weapon, damage, hitable);

      // The hit sound plays only when the base class has marked the unit ready to die.
      if (_isReadyToDie)
      {
        _hitSound.Play();
      }
    }

    public UnitNode CurrentNode { get; private set; }

    public UnitNode TargetNode
    {
      get { return CurrentNode; }
    }

    /// <summary>
    /// Passing null releases the current node. The occupied flag moves with the unit on nodes that
    /// support it.
    /// </summary>
    public void PlaceOnNode(UnitNode node)
    {
      if (CurrentNode != null && CurrentNode is IOccupiedNode)
      {
        (CurrentNode as IOccupiedNode).IsOccupied = false;
      }

      CurrentNode = node;

      if (CurrentNode != null && CurrentNode is IOccupiedNode)
      {
        (CurrentNode as IOccupiedNode).IsOccupied = true;
      }
    }

    public INodePlacingBehaviour placingBehaviour
    {
      get { return this; }
    }

    /// <summary>
    /// Shots, alerting shouts and explosions all reach the state machine as the same loud-sound
    /// event.
    /// </summary>
    public void OnShotOccured(Weapon weapon)
    {
      if (_stateMachine != null)
      {
        _stateMachine.TriggerEvent(HeardLoudSound.Instance);
      }
    }

    public void OnFinalSequence(MessageFinalSequence.Type messageType)
    {
      // Only the Started phase is forwarded.
      if (messageType == MessageFinalSequence.Type.Started && _stateMachine != null)
      {
        _stateMachine.TriggerEvent(FinalSequenceStared.Instance);
      }
    }

    public void OnAlertingShout()
    {
      if (_stateMachine != null)
      {
        _stateMachine.TriggerEvent(HeardLoudSound.Instance);
      }
    }

    public void OnExplosionOccured()
    {
      if (_stateMachine != null)
      {
        _stateMachine.TriggerEvent(HeardLoudSound.Instance);
      }
    }

    /// <summary>
    /// Every unit's birth is broadcast, so only this unit's own birth is forwarded, with its
    /// war-state flag.
    /// </summary>
    public void OnUnitBorn(Unit unit, bool isWarState)
    {
      if (_stateMachine != null)
      {
        if (unit == this)
        {
          var unitJB = new JustBorn();
          unitJB.warStateRequested = isWarState;
          _stateMachine.TriggerEvent(unitJB);
        }
      }
    }
    
    private void AssignName()
    {
      if ( IsBoss )
      {
        if ( PrototypeGame.Mission.IsPVP )
          _nameLid = Env.staticData.OpponentName;
        else
          _nameLid = PrototypeGame.Mission.Ref.lid_boss_name;
      }
      else
      {
        // Scans all class-name entries; the last match wins, and the name stays null if none
        // matches.
        var defs = Env.play.reference.GetAll<EnemyClassNameRef>();
        foreach (EnemyClassNameRef def in defs)
        {
          if ( def.enemy_class == GetConfigRef().enemyClass )
          {
            _nameLid = def.lid;
          }
        }
      }
    }

    public Vector3 lastPlayerCoverPosition
    {
      get
      {
        // The cast assumes the protagonist stands on a PlayerNode. With a forward shift of 2 and a
        // horizontal shift of 1, the point is 1.5 forward and 0.75 right of the node.
        var node = (PlayerNode) GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
        return (node.transform.position + node.transform.forward*(node.CameraForwardShift)*0.75f) +  node.transform.right*node.CameraHorizontalShift*0.75f;
      }
    }

    /// <summary>
    /// Explicit interface members forward to the MonoBehaviour coroutine methods.
    /// </summary>
    Coroutine ICoroutineRunner.StartCoroutine(System.Collections.IEnumerator coroutine)
    {
      return
        StartCoroutine(coroutine);
    }

    void ICoroutineRunner.StopAllCoroutines()
    {
      StopAllCoroutines();
    }
  }
}
