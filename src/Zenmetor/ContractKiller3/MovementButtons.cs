/*
 * Routes available-direction messages to a forward arrow and one side arrow. The side arrow takes
 * priority: while it is visible, the forward arrow's node is cleared. That happens both when a
 * forward direction arrives and right after the side arrow gets a node.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class MovementButtons : MonoBehaviour, MessageAvailableDirectionsChanged.ISubscriber
    {
        public MovementButton ForwardArrow;
        public MovementButton SideArrow;


        private void Awake()
        {
            GameMessenger.Get<MessageAvailableDirectionsChanged>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageAvailableDirectionsChanged>().Unsubscribe(this);
        }

        public void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node)
        {
            if (side == PlayerNodeLink.SideType.Forward)
            {
                if (SideArrow.Visible)
                    ForwardArrow.SetNode(null);
                else
                    ForwardArrow.SetNode(node);
            }

            if (side == SideArrow.CoverSide)
            {
                SideArrow.SetNode(node);
                // Visible is already updated by SetNode, even before the delayed activation.
                if (SideArrow.Visible)
                    ForwardArrow.SetNode(null);
            }
        }
    }
}
