/*
 * Base for states that a move-to-node message can cut short. The subscription lasts only between
 * enter and exit. On a move, the state flags the interruption and lets the subclass abort its own
 * work. It then gives the target node to both movement states and queues the states the subclass
 * chooses.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
    using System.Collections.Generic;

	public abstract class PlayerInterruptibleState : PlayerState, Message.ISubscriber, MessagePlayerMoveToNode.ISubscriber
	{
    
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
		}
        
		protected override void OnExit()
		{
            GameMessenger.Get<MessagePlayerMoveToNode>().Unsubscribe(this);
			base.OnExit();
		}
	
		public void OnPlayerMoveToNode(PlayerNode node)
		{
            // Set before the hook so the interruption is visible while the subclass aborts; base
            // OnEnter resets it to false on the next activation.
            Interruption = true;
            OnPlayerMoveToNodeEvent();
            GetState<PlayerStateMoveToNode>().SetTargetNode(node);
            GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
			
            StateNeedToBeChangedTo(GetStatesToSwitchToMoveToNode());
		}
        
        protected abstract IEnumerable<Type> GetStatesToSwitchToMoveToNode();

        protected abstract void OnPlayerMoveToNodeEvent();
	}
}
