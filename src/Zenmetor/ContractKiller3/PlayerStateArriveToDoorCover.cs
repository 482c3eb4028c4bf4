/*
 * Waits for travel into a door cover to finish, then sends the player running on to the first node
 * linked from the target given to SetTargetNode. It reports ready to switch only after arrival.
 */
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateArriveToDoorCover : PlayerState, PlayerStateProperty.IMoving
	{

		public void SetTargetNode(PlayerNode targetNode)
		{
			_targetNode = targetNode;
		}
	
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_stateComplete = false;
			GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent += ContinueRunning;
		}

		protected override void OnExit()
		{
			GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent -= ContinueRunning;
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _stateComplete;
		}

		private void ContinueRunning(UnitNode node)
		{
			_stateComplete = true;
			
			// SetTargetNode must have been called, and the target needs at least one link;
			// Links[0] becomes the run target. The cast gives null when that node is not a
			// PlayerNode.
			Assertion.Check(_targetNode.Links.Count > 0);
			GetState<PlayerStateRun>().SetTargetNode((_targetNode.Links[0].LinkedNode) as PlayerNode);
			StateNeedToBeChangedTo(new [] {typeof(PlayerStateRun)});
		}


		PlayerNode _targetNode;
		bool _stateComplete;
	}
}
