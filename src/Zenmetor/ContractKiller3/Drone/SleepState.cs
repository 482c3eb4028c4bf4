/*
 * On activation, puts the model to sleep and starts the idle sound; leaving the state and events
 * do nothing.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	public class SleepState : DroneAIState
	{
		public SleepState( IDroneAIControllable me ) : base( me ){}
		public override void Activate()
		{
			_me.model.StartSleep();
			_me.soundModel.StartIdle();
		}
		
		public override void Deactivate()
		{}
		
		public override void OnEvent(object triggeredEvent)
		{}
	}
}
