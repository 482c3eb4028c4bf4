/*
 * State machine contracts: events are plain objects passed to TriggerEvent, a state handle is
 * bound to an implementation that reacts to them, and a transition maps a message type from a
 * source state to the next state handle.
 */
using System;

namespace Zenmetor.ContractKiller3.StateMachine
{
	public interface IStateMachineEventTriggerer
	{
		void TriggerEvent(object triggeredEvent);
	}

	public interface IStateMachine : IStateMachineEventTriggerer
	{
		void Start();
		void Stop();
	}

	public interface IStateHandle
	{
		IStateHandle SetImplementation(IStateImplementation state);
	}

	public interface IStateImplementation
	{
		void Activate();
		void Deactivate();
		void OnEvent(object triggeredEvent);
	}

	public interface ITransition
	{
		IStateHandle FromState { get; }
		Type MessageType { get; }
		Func<object, IStateHandle> MessageHandler { get; }
	}

	public interface IDebugInfo
	{
		string DebugInfo { get; }
	}
}
