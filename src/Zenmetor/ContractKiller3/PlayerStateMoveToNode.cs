/*
 * Passes a target node on to the run state and at once asks to switch there, after announcing that
 * the player is moving and has no camera control. SetTargetNode must be called before entry, since
 * OnEnter forwards whatever node is stored.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateMoveToNode : PlayerState, PlayerStateProperty.IMoving
    {
        private PlayerNode _targetNode;


        //*===========================================================================*

        #region Public
        public PlayerStateMoveToNode()
        {
        }

        public void SetTargetNode(PlayerNode targetNode)
        {
            _targetNode = targetNode;
        }
        #endregion

        #region Internal PlayerState Overrides
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            GameMessenger.Get<MessagePlayerMoving>().Send(true);
            GameMessenger.Get<MessagePlayerControllCamera>().Send(false);
            RunToNode();
        }
        #endregion

        #region Private
        /// <summary>
        /// The node is forwarded before the request, so the run state already has it when it is
        /// entered.
        /// </summary>
        private void RunToNode()
        {
            (GetState(typeof(PlayerStateRun)) as PlayerStateRun).SetTargetNode(_targetNode);
            StateNeedToBeChangedTo(new Type[]{
                typeof(PlayerStateRun)
            });
        }
        #endregion
    }//end of PlayerStateMoveToNode
}//end of namespace Zenmetor.ContractKiller3
