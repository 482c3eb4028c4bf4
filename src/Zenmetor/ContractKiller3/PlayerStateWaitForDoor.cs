/*
 * Keeps the player in place until a MessageDoorOpened arrives. Entry clears the flag and
 * subscribes. The message sets the flag, points the run state at the next node and requests the
 * switch to it. IsStateReadyToSwitch stays false until then.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Player state used when player is waiting for door to open. Typically door are opened
    /// by Rooms, and Rooms notify Player that door are opend by MessageDoorOpened.
    /// </summary>
    public class PlayerStateWaitForDoor : PlayerState, MessageDoorOpened.ISubscriber,
        PlayerStateProperty.IAbleToSwitchWeapon
    {
        private bool _doorOpened;
        
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            
            // Reset on every entry so that an earlier door's opening does not let this wait end
            // early.
            _doorOpened = false;
            GameMessenger.Get<MessageDoorOpened>().Subscribe(this);
			
			PlayOpenDoorAnimation();
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageDoorOpened>().Unsubscribe(this);
            
            base.OnExit();
        }
        
        protected override void OnDestroy()
        {
            // OnDestroy reuses OnExit so the subscription is dropped even without a normal exit.
            OnExit();
            
            base.OnDestroy();
        }
        
        #region Implementation of PlayerState

        public override bool IsStateReadyToSwitch()
        {
            return _doorOpened;
        }
        #endregion

        #region Implementation of ISubscriber

        public void OnDoorOpened(Room room)
        {          
            _doorOpened = true;
            MoveToNextNode();
        }
        #endregion

        private void MoveToNextNode()
        {
            UnitNode crntNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
            // The next node is always the first link of the protagonist's current node; the
            // as-cast yields null if that node is not a PlayerNode.
            PlayerNode nextNode = crntNode.Links[0].LinkedNode as PlayerNode;
            // The run state's target is set before the state change is requested, so the run
            // starts with the new node.
            GetState<PlayerStateRun>().SetTargetNode(nextNode);
            StateNeedToBeChangedTo(typeof (PlayerStateRun));
        }
		
		private void PlayOpenDoorAnimation()
        {
        }
    }
}
