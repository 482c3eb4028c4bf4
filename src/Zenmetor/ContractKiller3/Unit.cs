/*
 * Abstract base for game units on top of DestructibleActor. Awake fetches the health-changed and
 * damaged messengers and initialises the room and targetable behaviours; while the unit is active,
 * damage from the destructible is rebroadcast through those messengers. Death takes two steps:
 * ReadyToDestruct flags the unit, announces it and checks for a headshot achievement, and only
 * then does Destruct reach the base implementation. The config reference from InitByRef backs
 * IsBoss and GetConfigRef.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class Unit : DestructibleActor, IActorInRoom, ITargetable, IUnitFromConfig, IUnit
    {
        protected bool _isReadyToDie;

        private RoomBehaviour _roomBehaviour;
        /// <summary>
        /// Awake, OnDestroy and aimPoint use it without a null check, so it has to be assigned on
        /// the component.
        /// </summary>
        [SerializeField] private TargetableBehaviour _targetableBehaviour;
        private MessageUnitHealthChanged _messageUnitHealthChanged;
        private MessageUnitDamaged _messageUnitDamaged;
        private DefensiveUnitRef _unitRef;

        protected Unit()
        {
        }

        public RoomBehaviour roomBehaviour
        {
            get { return _roomBehaviour; }
        }

        public TargetableBehaviour targetableBehaviour
        {
            get { return _targetableBehaviour; }
        }

        public virtual bool IsCountedForFrontlinePopulation
        {
            get { return true; }
        }

        public virtual bool IsHuman
        {
            get { return true; }
        }

        public virtual bool IsAcceptingStickyGrenade
        {
            get { return true; }
        }

        public bool IsBoss
        {
            get
            {
                // Exact, case-sensitive match on "Boss" or "BossPVP"; a missing reference or type
                // gives false.
                return _unitRef != null
                    && _unitRef.type != null
                    && (_unitRef.type.Equals("Boss") || _unitRef.type.Equals("BossPVP"));
            }
        }

        public override Vector3 aimPoint
        {
            get { return _targetableBehaviour.AimPointTransform.position; }
        }

        protected override void Awake()
        {
            base.Awake();
            _messageUnitHealthChanged = GameMessenger.Get<MessageUnitHealthChanged>();
            _messageUnitDamaged = GameMessenger.Get<MessageUnitDamaged>();

            _roomBehaviour = new RoomBehaviour();
            _roomBehaviour.Init(this);
            _targetableBehaviour.Init(this);
        }

        public override void Activate()
        {
            base.Activate();
            // Each Activate adds the damage handler and each Deactivate removes it before the base
            // deactivation runs.
            destructible.receiveDamageEvent += UnitRecievedDamage;
        }

        public override void Deactivate()
        {
            destructible.receiveDamageEvent -= UnitRecievedDamage;
            base.Deactivate();
        }

        protected virtual void OnDestroy()
        {
            // Relies on Awake having created the room behaviour.
            _roomBehaviour.Cleanup();
            _roomBehaviour = null;
            _targetableBehaviour.Cleanup();
        }

        public virtual void InitByRef(DefensiveUnitRef unitRef)
        {
            _unitRef = unitRef;
        }

        public DefensiveUnitRef GetConfigRef()
        {
            return _unitRef;
        }

        protected virtual void UnitRecievedDamage(Zenmetor.Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            _messageUnitHealthChanged.Send(this);
            _messageUnitDamaged.Send(this, weapon, damage, hitable);
        }

        public override void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // The flag is set before the message goes out, so a Destruct triggered while the
            // message is handled already passes the check in Destruct.
            _isReadyToDie = true;
            GameMessenger.Get<MessageUnitReadyToDie>().Send(this, weapon, damage, hitable);
            ProcessAchievement(weapon, hitable);
        }

        public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Destruct calls that arrive before ReadyToDestruct are ignored.
            if (_isReadyToDie)
            {
                base.Destruct(weapon, damage, hitable);
            }
        }

        private void ProcessAchievement(IWeapon weapon, Hitable hitable)
        {
            // Only AI hits count; a headshot needs a PlayerWeapon and the head hitable of that
            // AIDestructible.
            if (hitable == null || !(hitable.destructible is AIDestructible))
                return;

            if (weapon is PlayerWeapon && (hitable.destructible as AIDestructible).HeadHitable == hitable)
            {
                Env.achievements.Process(AchievementRef.Type.KillWithHeadshot);
            }
        }
    }
}
