/*
 * Runs an infiltration objective whose goal is to reach a single exit node rather than to kill
 * anyone. Node selection keeps only the exit node, removes the finish node and places a
 * running-man tag at the exit. Node-change messages make the tag pulse when the player is close by
 * frontline, and they arm the end check once the player starts moving to the exit. Each update
 * then compares the protagonist's position with the exit and records the result within two units.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveInfiltrate : Objective, 
        MessagePlayerNodeChangeFinished.ISubscriber,
        MessagePlayerNodeChangeStarted.ISubscriber
    {
        #region Properties
        
        public override bool LoopedClosetMode { get { return true; } }

        #endregion

        #region Fields

        private const float DISTANCE_TO_EXIT = 2f;
        /// <summary>
        /// Squared so the update check can compare against sqrMagnitude without a square root.
        /// </summary>
        private const float DISTANCE_TO_EXIT_SQR = DISTANCE_TO_EXIT * DISTANCE_TO_EXIT;

        private PlayerNode _exitNode;
        private MissionTag _tagExit;

        private bool _waitingForSetResult;

        #endregion

        #region Methods

        #region Events

        protected override void Awake()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            base.Awake();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            _tagExit = null;
            base.OnDestroy();
        }
        
        #endregion

        protected override bool IsObjectiveKill(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            return false;
        }

        /// <summary>
        /// Must run before any node-change message arrives, because both handlers read _exitNode
        /// and the tag set here.
        /// </summary>
        public override void ChooseObjectiveNodes()
        {
            _exitNode = GetObjectiveNode(PlayerNode.ObjectiveType.InfiltrateExit);

            RemoveAllOtherObjectiveNodes(_exitNode);
            RemoveFinishNode();

            _tagExit = MissionTag.Create(_exitNode.transform.position, MissionTag.IconType.RunningMan);
        }

        protected override void OnUpdate()
        {
            if (IsTimeToStartFinalSequence())
            {
                MissionTag.Destroy(_tagExit);
                SetObjectiveResult(ObjectiveResult.LastNodeReached);
            }
        }

        public void OnPlayerNodeChangeStarted(PlayerNode node)
        {
            if (!IsExtractionPoint(node))
                return;

            _waitingForSetResult = true;
        }

        /// <summary>
        /// Pulses from one frontline before the exit onward; with the exit at frontline 5, arriving
        /// at 4 or beyond starts it.
        /// </summary>
        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            if (node.Frontline >= _exitNode.Frontline - 1)
            { 
                _tagExit.SetPulse(true);
            }
        }

        private bool IsExtractionPoint(PlayerNode node)
        {
            return node == _exitNode;
        }

        /// <summary>
        /// Distance is checked only after a move toward the exit has started, so passing close by
        /// without heading there does not end the mission.
        /// </summary>
        private bool IsTimeToStartFinalSequence()
        {
            if (!_waitingForSetResult)
                return false;

            Vector3 playerPosition = GameplayController.PlayerController.Protagonist.transform.position;
            float distanceToExit = (_exitNode.transform.position - playerPosition).sqrMagnitude;

            return distanceToExit < DISTANCE_TO_EXIT_SQR;
        }

        #endregion
    }
}
