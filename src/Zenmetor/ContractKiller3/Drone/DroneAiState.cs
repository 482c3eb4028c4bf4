/*
 * Serves as the base for drone AI states, holding the controllable passed to the constructor so
 * subclasses drive its model, sounds and weapon.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	public abstract class DroneAIState : IStateImplementation 
	{
		protected IDroneAIControllable _me;


		public abstract void Activate();
		public abstract void Deactivate();
		public abstract void OnEvent ( object triggeredEvent );
		
		public DroneAIState( IDroneAIControllable controllable )
		{
			_me = controllable;
		}
	}
}
