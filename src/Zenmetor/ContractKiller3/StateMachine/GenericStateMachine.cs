/*
 * Event-driven state machine over handles made by CreateHandle. Init sets the initial state once
 * and indexes transitions by source handle, then by message type. Start activates the initial
 * state. TriggerEvent hands each message to the current state, then looks up a transition by the
 * message's runtime type; if that transition's handler returns a handle, the machine switches to
 * it. Every switch deactivates the old state before activating the new one. Transition<T> builds
 * map entries from a typed handler or a fixed target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine
{
	public class GenericStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
	{
		private class GenericStateHandle : IStateHandle
		{
			/// <summary>
			/// Shared by all machines; IDs only tell handles apart, since dictionary keys use
			/// reference equality.
			/// </summary>
			private static int _lastID = 0;
			public GenericStateHandle()
			{
				ID = _lastID++;
			}

			public int ID
			{
				get;
				private set;
			}

			public IStateImplementation actualState
			{
				get;
				private set;
			}

			public IStateHandle SetImplementation(IStateImplementation state)
			{
				this.actualState = state;
				return this;
			}
		}

		private bool _started = false;

		private GenericStateHandle _initialState = null;
		private GenericStateHandle _currentState = null;

		/// <summary>
		/// Source handle to message type to handler, built once in Init.
		/// </summary>
		private Dictionary<IStateHandle, Dictionary<Type, Func<object, IStateHandle>>> _transitionsMap;
		/// <summary>
		/// The _transitionsMap entry for the current state, or null when that state has none.
		/// </summary>
		private Dictionary<Type, Func<object, IStateHandle>> _currentStateTransitions;

		public IStateHandle CreateHandle(IStateImplementation impl)
		{
			return new GenericStateHandle().SetImplementation(impl);
		}

		public void Init(IStateHandle initialState, IEnumerable<ITransition> transitionsMap)
		{
			// Init may run only once; a second call throws even if Start was never called.
			if (_initialState != null)
			{
				throw new InvalidOperationException("State machine already initialized");
			}

			if (initialState == null)
			{
				throw new ArgumentNullException("initialState");
			}

			if (transitionsMap == null)
			{
				throw new ArgumentNullException("transitionsMap");
			}

			if (!(initialState is GenericStateHandle))
			{
				throw new ArgumentException("only handlers obtained via CreateHandle are supported as initial state");
			}

			_initialState = initialState as GenericStateHandle;
			_transitionsMap = new Dictionary<IStateHandle, Dictionary<Type, Func<object, IStateHandle>>>();

			foreach(ITransition t in transitionsMap)
			{
				GenericStateHandle stateHandle = t.FromState as GenericStateHandle;
				// The as-cast yields null for foreign handles, so this also rejects a null
				// FromState.
				if (!(stateHandle is GenericStateHandle))
				{
					throw new ArgumentException("only handlers obtained via CreateHandle are supported in the transition map");
				}

				Dictionary<Type, Func<object, IStateHandle>> d = null;

				if(!_transitionsMap.TryGetValue(stateHandle, out d))
				{
					d = new Dictionary<Type, Func<object, IStateHandle>>();
					_transitionsMap.Add(stateHandle, d);
				}

				// Two transitions for the same state and message type throw from Dictionary.Add.
				d.Add(t.MessageType, t.MessageHandler);
			}
		}

		public void Start()
		{
			if (_started)
			{
				throw new InvalidOperationException("The machine is already started");
			}

			// Calling Start before Init throws here.
			if (_initialState == null)
			{
				throw new ArgumentNullException("not initialized, call Init");
			}

			_started = true;

			SetCurrentState(_initialState);
		}

		public void Stop()
		{
			if (!(_started))
			{
				throw new InvalidOperationException("Cannot stop machine that is not started");
			}

			// _currentState is cleared before Deactivate, so the machine already reads as
			// stateless during that callback.
			if (_currentState != null)
			{
				GenericStateHandle oldState = _currentState;
				_currentState = null;

				oldState.actualState.Deactivate();
			}

			// After Stop, Start may run again and reactivates the initial state.
			_started = false;
		}

		public void TriggerEvent(object message)
		{
			if (!_started)
			{
				throw new InvalidOperationException("Cannot trigger event on an unstarted state machine.");
			}

			Assertion.Check(_currentState != null, "_currentState must not be null");
			Assertion.Check(_currentState.actualState != null, "_currentState.actualState must not be null");

			// The current state sees every message before any switch, whether or not a transition
			// matches.
			_currentState.actualState.OnEvent(message);


			Func<object, IStateHandle> transitionHandler = null;

			if (_currentStateTransitions != null)
			{
				// Lookup is by exact type, so a subclass of a registered message type finds no
				// transition.
				_currentStateTransitions.TryGetValue(message.GetType(), out transitionHandler);
			}


			if (transitionHandler != null)
			{
				IStateHandle next = transitionHandler(message);
                // A null result means the machine stays in the current state.
                if (next != null)
				{
                    // The target goes through SetCurrentState's checks, so a foreign or empty
                    // handle throws here, after OnEvent has already run.
                    SetCurrentState(next);
				}
			}
		}

		private void SetCurrentState(IStateHandle state)
		{
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			if (!(state is GenericStateHandle))
			{
				throw new ArgumentException("only state handlers obtained with CreateHandle are supported");
			}

			if ((state as GenericStateHandle).actualState == null)
			{
				throw new ArgumentException("attempting to activate state handler that has no implementation set");
			}

			if (_currentState != null)
			{
				_currentStateTransitions = null;

				GenericStateHandle oldState = _currentState;
				_currentState = null;

				oldState.actualState.Deactivate();
			}

			_currentState = state as GenericStateHandle;
			_currentStateTransitions = null;

			// A state with no outgoing transitions leaves this null, which TriggerEvent treats as
			// no match.
			_transitionsMap.TryGetValue(_currentState, out _currentStateTransitions);

			// Activate runs after the new transitions are in place, so an event triggered from
			// Activate already uses them.
			_currentState.actualState.Activate();
		}

		/// <summary>
		/// Delegates to the state's own IDebugInfo if it has one, else gives "t:" followed by the
		/// state's class name.
		/// </summary>
		public string DebugInfo
		{
			get
			{
				if(_currentState == null)
				{
					return "<null>";
				}

				if (_currentState.actualState is IDebugInfo)
				{
					return (_currentState.actualState as IDebugInfo).DebugInfo;	
				}
				else
				{
					if(_currentState.actualState != null)
					{
						return string.Format("t:{0}", _currentState.actualState.GetType().Name);
					}
					else
					{
						return "<null state>";
					}
				}
			}
		}
	}

    /// <summary>
    /// One map entry: a source handle, the message type TConcreteEvent, and a handler that returns
    /// the next handle, or null to stay.
    /// </summary>
    public class Transition<TConcreteEvent> : ITransition where TConcreteEvent : class
    {
        private IStateHandle _stateHandle;
	    private Type _messageType;
	    private Func<object, IStateHandle> _handler;

	    public Transition(IStateHandle stateHandle, Func<TConcreteEvent, IStateHandle> handler)
		{
	        _stateHandle = stateHandle;
			_messageType = typeof(TConcreteEvent);
			// Wraps the typed handler; the as-cast would pass null for another type, but the
			// machine calls it only for exactly TConcreteEvent.
			_handler = msg => handler(msg as TConcreteEvent);
		}
		
		public Transition(IStateHandle stateHandle, IStateHandle toState)
		{
	        _stateHandle = stateHandle;
			_messageType = typeof(TConcreteEvent);
			// Fixed target: every matching message leads to toState.
			_handler = msg => toState;
		}

	    public IStateHandle FromState
	    {
	        get { return _stateHandle; }
	    }

		public Type MessageType
	    {
			get { return _messageType; }
	    }

		public Func<object, IStateHandle> MessageHandler
	    {
			get { return _handler; }
	    }
    }
}
