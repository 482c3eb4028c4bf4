/*
 * Builds a minigun drone's AI as a GenericStateMachine over one controllable, with sleep, active,
 * death and final-sequence states. The machine starts in sleep. Alerted moves sleep to active,
 * Killed moves sleep or active to death, and FinalSequenceState moves active to the idle-only
 * shutup state. No transitions out of death or shutup are declared. Start, Stop and TriggerEvent
 * forward to the inner machine.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	public class DroneStateMachine_MinigunType : IStateMachine, IStateMachineEventTriggerer, IDebugInfo
	{
		// state machine
		private GenericStateMachine _stateMachine;
		
		// states
		private IStateHandle  _sleepState;
		private IStateHandle  _activeState;
		private IStateHandle  _deathState;
		private IStateHandle  _finalSequenceState;
		
		IDroneAIControllable _droneControllable;

		public DroneStateMachine_MinigunType( IDroneAIControllable me )
		{
			// state machine
			_stateMachine = new GenericStateMachine();
			
			// states
			_sleepState       = _stateMachine.CreateHandle( new SleepState(me) );
			// The active state here is the minigun variant. The other three states match the
			// rocket machine.
			_activeState      = _stateMachine.CreateHandle( new ActiveMinigunState(me)	);
			_deathState       = _stateMachine.CreateHandle( new DeathState(me)	);
			_finalSequenceState       = _stateMachine.CreateHandle( new ShutupState(me)	);
			
			// transitions
			_stateMachine.Init( _sleepState, ConstructTransitions() );
		}
		
		public void Start()
		{
			_stateMachine.Start();
		}
		
		public void Stop()
		{
			_stateMachine.Stop();
		}
		
		public void TriggerEvent( object triggeredEvent )
		{
			_stateMachine.TriggerEvent( triggeredEvent );
		}
		
		/// <summary>
		/// This is a lazy iterator that reads the handle fields when enumerated. Those handles must
		/// therefore be assigned before Init consumes it.
		/// </summary>
		private IEnumerable<ITransition> ConstructTransitions()
		{
			yield return 	new Transition<DroneEvents.Alerted>(_sleepState, _activeState);
			
			yield return 	new Transition<DroneEvents.Killed>(_sleepState, _deathState);
			yield return    new Transition<DroneEvents.Killed>(_activeState, _deathState);
			
			yield return    new Transition<DroneEvents.FinalSequenceState>(_activeState, _finalSequenceState);
	   }

		public string DebugInfo
		{
			// The debug text is a fixed placeholder with no live state.
			get { return "none"; }
		}
	}
}
