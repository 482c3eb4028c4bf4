/*
 * Drives the player's states from a fixed set of instances, one per type, with exactly one current
 * at a time. Each Update runs the current state, takes up any change it requested as a queue, then
 * enters at most one queued state once the current one reports ready. An objective result cuts
 * straight to the final sequence and drops whatever is queued.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateMachine : MonoBehaviour, MessageObjectiveResult.ISubscriber
    {
        private PlayerState _state;
        public PlayerState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Pending state types, or null when nothing is queued; it is set to null as soon as its
        /// last entry is dequeued.
        /// </summary>
        private Queue<Type> _statesQueue = null;


        /// <summary>
        /// One instance per state type, reused on every entry; Start initialises them all before
        /// the first switch.
        /// </summary>
        List<PlayerState> States = new List<PlayerState>
        {
            new PlayerStateThirdPerson(),
            new PlayerStateFirstPerson(),
            new PlayerStateInScope(),
            new PlayerStateTransitionTo1(),
            new PlayerStateTransitionTo3(),
            new PlayerStateTransitionToRun(),
            new PlayerStateTransitionToS(),
            new PlayerStatePrepareToThrow(),
            new PlayerStateThrow(),
            new PlayerStateHideThrowable(),
            new PlayerStateInLawRocketScope(),
            new PlayerStateFire(),
            new PlayerStateReload3(),
            new PlayerStateChangeWeapon1(),
            new PlayerStateChangeWeapon3(),
            new PlayerStateMoveToNode(),
            new PlayerStateRun(),
            new PlayerStateArriveToCover(),
            new PlayerStateWaitForDoor(),
            new PlayerStateFinalSequence(),
            new PlayerStateArriveToDoorCover(),
            new PlayerStateHideWeapon(),
            new PlayerStatePlantingBomb()
        };

        private InputMessageState _messageState = null;
        

        //*===========================================================================*

        #region Public
        public PlayerState GetState(Type stateType)
        {
            // Matches the exact runtime type, so a subclass is not returned; yields null when no
            // state has that type.
            return States.Find(state => state.GetType() == stateType);
        }

        public T GetState<T>()
            where T: PlayerState
        {
            // Unlike the Type overload, `is` also matches subclasses; the first match in list
            // order wins.
            return States.Find(state => state is T) as T;
        }

        public bool InputMessageActive(MessageInput.Type inputType)
        {
            return _messageState.IsActive(inputType);
        }
        #endregion

        #region Unity MonoBehaviour Overrides
        void Awake()
        {
            // Created here so it exists before Start and before any state update reads it.
            _messageState = gameObject.AddComponent<InputMessageState>();
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
        }

        // Use this for initialization
        void Start()
        {
            foreach (var state in States)
            {
                state.Init(this);
            }

            // The first Enter receives a null prevState.
            SwitchToState(typeof(PlayerStateThirdPerson));
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);

            _state.Exit();
            _state.Destroy();
            _state = null;

            if (_statesQueue != null)
            {
                _statesQueue.Clear();
                _statesQueue = null;
            }

            _messageState = null;
        }

        // Update is called once per frame
        void Update()
        {
            // Order matters: the state updates first, then any new request is taken up, then at
            // most one queued state is entered.
            _state.Update();
            CheckStateSwitch();
            UpdateStatesQueue();
        }
        #endregion

        #region MessageObjectiveResult.ISubscriber implementation
        public void OnObjectiveResult(ObjectiveResult result)
        {
            SwitchToStateImmediate(typeof(PlayerStateFinalSequence));
        }
        #endregion

        #region Private
        private void CheckStateSwitch()
        {
            // While a queue is running, new requests are ignored unless the current state allows
            // interruption; an interruption replaces the whole queue.
            if (_statesQueue != null && !_state.Interruption)
            {
                return;
            }

            if (_state.NeedToBeChanged)
            {
                _statesQueue = new Queue<Type>();
                foreach (var stateType in _state.TargetStatesQueue)
                {
                    _statesQueue.Enqueue(stateType);
                }
            }
        }

        private void UpdateStatesQueue()
        {
            if (_statesQueue == null)
            {
                return;
            }

            // Example: with a queue of [TransitionTo3, ThirdPerson], TransitionTo3 is entered once
            // the current state is ready. On a later frame, when TransitionTo3 is ready,
            // ThirdPerson is entered and the queue becomes null.
            if (_state.IsStateReadyToSwitch())
            {
                SwitchToState(_statesQueue.Dequeue());
                if (_statesQueue.Count <= 0)
                {
                    _statesQueue = null;
                }
            }
        }

        private void SwitchToState(Type targetStateType)
        {
            // The old state is exited before the new one is entered, and the new one receives the
            // old one as prevState.
            if (_state != null)
            {
                _state.Exit();
            }
            var prevState = _state;
            _state = GetState(targetStateType);
            _state.Enter(prevState);
        }

        private void SwitchToStateImmediate(Type targetStateType)
        {
            // Clearing the queue stops earlier queued states from being entered after the final
            // sequence starts.
            if (_statesQueue != null)
            {
                _statesQueue.Clear();
                _statesQueue = null;
            }
            SwitchToState(targetStateType);
        }
        #endregion
    }//end of PlayerStateMachine
}//end of namespace Zenmetor.ContractKiller3
