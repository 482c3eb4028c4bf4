/*
 * Game unit for a drone enemy that ties its ref data, weapon, visual model, sound model and a
 * state machine together. InitByRef must run before Activate, which reads the ref to build a fresh
 * sound model and to choose the state machine type from the enemy class. Deactivate stops the
 * machine and unsubscribes from messages. Destruction, wake-up alerts and final-sequence messages
 * reach the machine as events. The drone also acts as its own coroutine runner and node-placing
 * behaviour for the AI code that drives it.
 */
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.Destructible;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.Drone
{
    public class Drone : Unit, IDroneAIControllable, Message.ISubscriber, MessageFinalSequence.ISubscriber, IActorWithName, INodePlacingBehaviour, IActorPlaceable, ICoroutineRunner
    {
        /// <summary>
        /// Non-null only between Activate and Deactivate.
        /// </summary>
        private IStateMachine _stateMachine; //current state
        private IDroneSoundModel _soundModel;       // for playing sounds

        // Data
        private DroneRef _droneRef;
        public IDroneWeapon Weapon;
        public DroneModel Model = null; //real model

        public IDroneModel model { get { return Model; } }  // for movements & fight    

        // For sound model, can't do it with NotifyInit, because it's being created lazy    
        public IDroneSoundModel soundModel { get { return _soundModel; } }

        /// <summary>
        /// Looked up through the current room on every access, so it follows the drone's room.
        /// </summary>
        public RoomNodes nodes { get { return this.roomBehaviour.CurrentRoom.Nodes; } }

        public RoomFrontlineController frontlineController { get { return this.roomBehaviour.CurrentRoom.FrontlineController; } }

        public ICoroutineRunner runner { get { return this; } }

        public Zenmetor.ContractKiller3.StateMachine.IStateMachineEventTriggerer messaging { get { return _stateMachine; } }
        public IDroneWeapon weapon { get { return Weapon; } }
        public DroneRef droneRef { get { return _droneRef; } }

        public UnitNode CurrentNode { get; private set; }
        /// <summary>
        /// The target node is always the current node; PlaceOnNode changes both at once.
        /// </summary>
        public UnitNode TargetNode { get { return CurrentNode; } }
        /// <summary>
        /// Moves the drone straight to the node's position and rotation, with no travel in between.
        /// </summary>
        public void PlaceOnNode(UnitNode node)
        {
            this.transform.position = node.transform.position;
            this.transform.rotation = node.transform.rotation;
            CurrentNode = node;
        }

        public INodePlacingBehaviour placingBehaviour { get { return this; } }

        public string NameLid
        {
            get { return "LID_DRONE"; }
        }

        /// <summary>
        /// The ref must be a DroneRef; its health becomes the destructible's maximum HP, and the
        /// weapon is set up from the same ref and owned by this drone.
        /// </summary>
        public override void InitByRef(DefensiveUnitRef unitRef)
        {
            _droneRef = unitRef as DroneRef;
            Assertion.Check(_droneRef != null, "Attempting to initalize SentryGun with an invalid ref");
            base.InitByRef(_droneRef);
            destructible.maxHP = _droneRef.health;
            Weapon.Init(_droneRef);
            Weapon.owner = this;
        }

        public override bool IsCountedForFrontlinePopulation
        {
            get { return true; }
        }

        public override bool IsAcceptingStickyGrenade
        {
            get { return true; }
        }

        //this thing prevents giving drone fatalities;
        public override bool IsHuman
        {
            get { return false; }
        }


        #region Unit realization (Activate, Deactivate and other Unit specific)

        /// <summary>
        /// Cleared on each Activate and set by the first WakeUp, so a drone alerts at most once per
        /// activation.
        /// </summary>
        public bool WasAlerted { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            _stateMachine = null;
        }

        protected override void OnDestroy()
        {
            // Deactivate runs only while a state machine exists, so a drone that was never
            // activated skips it.
            if (_stateMachine != null)
            {
                Deactivate();
            }
            if (_soundModel != null)
            {
                _soundModel.Dispose();
            }
            base.OnDestroy();
        }

        public override void Activate()
        {
            this.gameObject.SetActive(true);            
            base.Activate();

            // Deactivate undoes this through UnsubscribeFromAll.
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);

            WasAlerted = false;
            // Each activation builds a fresh sound model from the ref.
            _soundModel = new DroneSoundModel(_droneRef);
               
            // Only "drone_minigun" and "drone_rocket" have state machines; any other class fails
            // an assertion.
            switch ((_droneRef as DroneRef).enemyClass)
            {                         
                case "drone_minigun" : _stateMachine = new DroneStateMachine_MinigunType(this);
                    break;
                case "drone_rocket" : _stateMachine = new DroneStateMachine_RocketType(this);
                    break;
                default:
                    Assertion.Fail("No such drone type =" + _droneRef.enemyClass);
                    break;
            }

            _stateMachine.Start();
        }

        public override void Deactivate()
        {
            if (_stateMachine != null)
            {
                _stateMachine.Stop();
                _stateMachine = null;
            }

            GameMessenger.UnsubscribeFromAll(this);
            base.Deactivate();
        }

        public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            LoggerSingleton<DroneLogger>.Info("Drone is destroyed!");

            // Say: "Bang !!"
            if (_stateMachine != null)
            {
                // The Killed event reaches the state machine before the death sound, base
                // destruction, coroutine stop and hiding of the object.
                _stateMachine.TriggerEvent(BaseEvent<DroneEvents.Killed>.Instance);
            }

            _soundModel.Die(); // play dying sound       
            base.Destruct(weapon, damage, hitable);
            StopAllCoroutines();
            this.gameObject.SetActive(false);
        }

        protected override void Update()
        {
            _soundModel.Update();    // transmit position to sound model          
            base.Update();
            // Pressing U sends the same Killed event, without the sound, base destruction or
            // hiding that Destruct adds.
            if (Input.GetKeyDown(KeyCode.U))
            {
                _stateMachine.TriggerEvent(BaseEvent<DroneEvents.Killed>.Instance);
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            // Only the Started phase is forwarded, and only when a model is assigned.
            if (messageType == MessageFinalSequence.Type.Started && Model != null)
            {
                _stateMachine.TriggerEvent(BaseEvent<DroneEvents.FinalSequenceState>.Instance);
            }
        }

        #endregion

        public void WakeUp()
        {
            // Does nothing before activation or after the first alert; otherwise it notifies the
            // state machine and broadcasts the alert.
            if(WasAlerted == false && _stateMachine != null)
            {
                WasAlerted = true;
                _stateMachine.TriggerEvent(BaseEvent<DroneEvents.Alerted>.Instance);
                GameMessenger.Get<MessageUnitAlertStateActivated>().Send(this);
            }
        }

        /// <summary>
        /// Explicit interface members that forward to the MonoBehaviour coroutine methods.
        /// </summary>
        Coroutine ICoroutineRunner.StartCoroutine(System.Collections.IEnumerator coroutine)
        {
            return base.StartCoroutine(coroutine);
        }

        void ICoroutineRunner.StopAllCoroutines()
        {
            base.StopAllCoroutines();
        }
    }
}
