/*
 * Waits until the player finishes moving onto an objective node of the bomber-plant type. All HUD
 * elements are shown except consumables, and the node-change subscription lives from OnStart to
 * OnFinish.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForBombPlaceAbility : TutorialStep,
                                                        MessagePlayerNodeChangeFinished.ISubscriber
    {
        private bool _playerCanPlaceBomb;

        protected override void OnStart()
        {
            ShowAll();
            HideConsumables();

            _playerCanPlaceBomb = false;

            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _playerCanPlaceBomb;
        }

        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            // Overwritten rather than latched: moving on to a node that is not a bomb node resets
            // it to false.
            _playerCanPlaceBomb = IsBombNode(node);
        }

        static bool IsBombNode(PlayerNode node)
        {
            return node.Type == PlayerNode.NodeType.Objective && node.NodeObjectiveType == PlayerNode.ObjectiveType.BomberPlant;
        }
    }
}
