/*
 * Runs an arrow button that moves the player to a target node in one cover direction. SetNode
 * stores the target and shows the button, with a half-second delay when showing. A pressed input
 * whose type matches CoverSide then sends MessagePlayerMoveToNode with that node.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class MovementButton : MonoBehaviour, MessageInput.ISubscriber
    {
        private const float ACTIVE_DELAY_TIME = 0.5f;
        public PlayerNodeLink.SideType CoverSide;

        private bool _visible;
        private PlayerNode _targetNode;


        public bool Visible
        {
            get
            {
                return _visible;
            }
        }

        private void Awake()
        {
            // _visible starts as the actual active state, giving SetVisible a correct baseline.
            _visible = gameObject.activeSelf;
            GameMessenger.Get<MessageInput>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (!pressed)
                return;

            // Without a target node, all input is ignored.
            if (_targetNode == null)
                return;

            // Check coordinate to callback parameter match
            bool sendError = false;
            // sendError becomes true only when the input direction equals this button's CoverSide.
            if ((inputType == MessageInput.Type.Left && CoverSide == PlayerNodeLink.SideType.Left) ||
                (inputType == MessageInput.Type.Forward && CoverSide == PlayerNodeLink.SideType.Forward) ||
                (inputType == MessageInput.Type.Right && CoverSide == PlayerNodeLink.SideType.Right))
                sendError = true;
            if (!sendError)
                return;

            MoveToNode();
        }

        public void SetNode(PlayerNode node)
        {
            // During a tutorial, _visible is resynced with the actual active state, and a hidden
            // TutorialElement withholds the node, which hides the button.
            if(TutorialProps.InProgress)
            {
                _visible = gameObject.activeSelf;
                TutorialElement e = GetComponent<TutorialElement>();
                if (e != null && e.Visible == false)
                    node = null;
            }
           
            _targetNode = node;
            SetVisible(_targetNode != null);
        }

        // Operations
        //  ||      ||
        // \||/    \||/
        //  \/      \/
        private void SetVisible(bool visible)
        {
            // Hiding is immediate, while showing goes through a 0.5 second Invoke. _visible
            // changes at once, so Visible reports the new state before the object activates.
            if (_visible)
            {
                if (!visible)
                    gameObject.SetActive(false);
            }
            else if (visible)
            {
                Invoke("SetVisibleDelayed", ACTIVE_DELAY_TIME);
            }

            _visible = visible;
        }

        private void SetVisibleDelayed()
        {
            // Rechecks _visible, so a hide during the delay cancels the pending show.
            if (_visible)
                gameObject.SetActive(true);
        }

        private void MoveToNode()
        {
            GameMessenger.Get<MessagePlayerMoveToNode>().Send(_targetNode);
        }
    }
}
