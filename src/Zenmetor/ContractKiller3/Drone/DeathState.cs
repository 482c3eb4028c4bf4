/*
 * On activation, plays the model's death, stops the idle and move sounds, and plays the death
 * sound; leaving the state and events do nothing.
 */
using Zenmetor.ContractKiller3.StateMachine;

namespace Zenmetor.ContractKiller3.Drone
{
	public class DeathState : DroneAIState
	{
		public DeathState( IDroneAIControllable me ) : base( me ){}
		public override void Activate()
		{
			_me.model.StartDeath();
			_me.soundModel.StopIdle();
			_me.soundModel.StopMove();
			_me.soundModel.Die();
		}
		
		public override void Deactivate()
		{}
		
		public override void OnEvent(object triggeredEvent)
		{}
	}
}
