/*
 * Waits for the protagonist's travel to finish, playing the sit-down sound on entry, and then
 * requests the third-person state. It reports ready to switch only after arrival.
 */
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateArriveToCover : PlayerState, PlayerStateProperty.IMoving
	{
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

			_stateComplete = false;
			GetPlayerController().PlaySound(PlayerSounds.Sound.SitDown);

			GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent += ProcessArrival;
		}

		protected override void OnExit()
		{
			// On exit, the protagonist's transparency controller is re-enabled when one is
			// present.
			PlayerTransparencyController transparencyController = GetPlayerController().Protagonist.GetComponent<PlayerTransparencyController>();
			if (transparencyController != null)
			{
				transparencyController.enabled = true;
			}

			GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent -= ProcessArrival;
			base.OnExit();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _stateComplete;
		}

		protected override void OnDestroy()
		{
			// Teardown runs the exit cleanup first, so the travel-finished handler is detached.
			OnExit();
			base.OnDestroy();
		}

		private void ProcessArrival(UnitNode node)
		{
			_stateComplete = true;

			StateNeedToBeChangedTo(new [] {typeof(PlayerStateThirdPerson)});
		}

		private bool _stateComplete;
	}
}
