/*
 * Base class for player states driven by a PlayerStateMachine. Init wires the machine and the
 * controller once; Enter, Update and Exit then run on each activation, and Destroy runs at
 * teardown. A state asks to leave by filling TargetStatesQueue, and NeedToBeChanged then stops its
 * updates until the next Enter clears the queue. While active, every state is subscribed to drag
 * messages and by default rotates the controller by the drag delta.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class PlayerState : Message.ISubscriber, MessageDrag.ISubscriber
	{
		public List<Type> TargetStatesQueue
		{ 
			get 
			{ 
				return _targetStatesQueue; 
			}
		}
		public bool NeedToBeChanged
		{ 
			get 
			{ 
				// Any non-null queue, even an empty one, counts as a requested switch.
				return TargetStatesQueue != null; 
			}
		}

        public bool Interruption
        {
            get;
            protected set;
        }
        
		public void Init(PlayerStateMachine stateMachine)
		{
			_stateMachine = stateMachine;
			// The controller is taken from GameplayController at Init time, so Init must run after
			// it exists in the scene.
			_playerController = GameplayController.PlayerController;
			
			Assertion.Check(_playerController != null, "Cannot find PlayerController on scene");
			OnCreate();

		}

		public void Enter(PlayerState prevState)
		{
			LoggerSingleton<Logger>.Warn("STATE = {0}", GetType());
			// Clearing here drops any request left from the previous activation, so updates run
			// again.
			_targetStatesQueue = null;

			OnEnter(prevState);
		}



		public void Exit()
		{
			OnExit();
		}

		public void Update()
		{
			// Once a switch is requested, OnUpdate is skipped so the state does no further
			// per-frame work after its exit is decided.
			if (NeedToBeChanged == false)
			{
				OnUpdate();
			}
		}

		public void Destroy()
		{
			OnDestroy();
		}

		public virtual bool IsStateReadyToSwitch()
		{
			// Defaults to true. Subclasses return false until their animation or travel completes.
			return true;
		}

		protected virtual void OnCreate()
		{
			// OnEnter, OnExit and OnDestroy rely on this field, so overrides of OnCreate must call
			// base.
			_messageDrag = GameMessenger.Get<MessageDrag>();
		}

		protected virtual void OnEnter(PlayerState prevState)
		{
			_messageDrag.Subscribe(this);

            Interruption = false;
		}

		protected virtual void OnExit()
		{
			_messageDrag.Unsubscribe(this);
		}
				
		protected virtual void OnUpdate()
		{
		}

		protected virtual void OnDestroy()
		{
			_messageDrag.Unsubscribe(this);
		}

		public virtual void OnDrag(Vector2 delta)
		{
			_playerController.Rotate(delta);
		}

		protected void StateNeedToBeChangedTo(params Type[] states)
		{
			StateNeedToBeChangedTo((IEnumerable<Type>)states);
		}

		protected void StateNeedToBeChangedTo(IEnumerable<Type> queue)
		{
			// Only the first request of each activation is kept. A second request is logged and
			// dropped: for example, a bomb message arriving after a move request leaves the move
			// queue in place.
			if (_targetStatesQueue == null)
			{
				// The sequence is copied into a new list, so later changes to the caller's array
				// do not alter the queue.
				_targetStatesQueue = new List<Type>(queue);
			}
			else 
			{
                LoggerSingleton<Logger>.Info("Double state switch");
            }
		}

		protected PlayerState GetState(Type stateType)
		{
			return _stateMachine.GetState(stateType);
		}

		protected T GetState<T>()
			where T : PlayerState
		{
			return _stateMachine.GetState<T>();
		}

		protected bool InputMessageActive(MessageInput.Type inputType)
		{
			return _stateMachine.InputMessageActive(inputType);
		}

		protected PlayerController GetPlayerController()
		{
			return _playerController;
		}


		protected class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Zenmetor.ContractKiller3.PlayerState");
			}
		}

		private PlayerStateMachine _stateMachine;
		private List<Type> _targetStatesQueue;
		private PlayerController _playerController;
		private MessageDrag _messageDrag;
	}
}
