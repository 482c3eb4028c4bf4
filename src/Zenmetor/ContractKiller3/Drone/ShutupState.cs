/*
 * On activation, switches the drone model to idle and leaves sounds, weapon and targeting
 * untouched.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	public class ShutupState : DroneAIState
	{
		public ShutupState( IDroneAIControllable me ) : base( me ){}
		public override void Activate()
		{
			_me.model.StartIdle();
		}
		
		public override void Deactivate()
		{}
		
		public override void OnEvent(object triggeredEvent)
		{}
    }
}
