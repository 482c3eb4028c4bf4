/*
 * Runs a third-person weapon swap that ends through the controller's completion callback. During
 * the swap, root motion takes horizontal movement from the animation and vertical movement from
 * physics. On exit, the player is pinned to the current node. Bomb planting or a move finishes the
 * swap instantly, and a move also marks it complete.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections.Generic;
	using static Message;
    
	public class PlayerStateChangeWeapon3 : PlayerInterruptibleState, ISubscriber, MessageBombPlantingStarted.ISubscriber
	{
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

			_switchComplete = false;
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			GetPlayerController().SwitchWeaponInThirdPersonView(OnWeaponChangeFinished);
			GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation ();
			GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			
			PlayerNode node = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			// Exit pins the XZ position and rotation to the current node, which must be a
			// PlayerNode, because horizontal root motion came from the animation during the swap.
			GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(node.transform.position, node.NodeForwardRotation);
			GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
			
			base.OnExit();
		}
		
		protected override void OnDestroy()
		{
			// Unlike OnExit, teardown only unsubscribes and leaves root motion untouched.
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _switchComplete;
		}

		public void OnWeaponChangeFinished()
		{
			_switchComplete = true;
		}
		
		public void OnBombPlantingStarted()
		{
            Interruption = true;
			GetPlayerController().InstantSwitchWeaponInThirdPersonView();
			StateNeedToBeChangedTo(new [] {typeof(PlayerStatePlantingBomb)});
		}

        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // A move returns to third person before moving, unlike the first-person swap, which
            // goes through the run transition.
            return new[] {typeof(PlayerStateThirdPerson),typeof(PlayerStateMoveToNode)};
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
            GetPlayerController().InstantSwitchWeaponInThirdPersonView();
            
            _switchComplete = true;
        }

		bool _switchComplete;
	}
}
