/*
 * Base component for mission objectives. It listens for gameplay messages, settles the single
 * ObjectiveResult and picks the final sequences that ObjectiveController plays. When
 * GameplayLoadedMessage arrives it builds a pool of final-sequence objects, which later handlers
 * fetch by type. Dying units go through a one-frame delay and are split by IsObjectiveKill:
 * objective kills queue an optional bullet camera plus an intel, PVP-win or end sequence. Player
 * death, timer expiry and forfeit set failure results. Subclasses override the virtual hooks and
 * use the node helpers to prune the current room.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Destructible;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Objective : MonoBehaviour, GameplayLoadedMessage.ISubscriber, Message.ISubscriber, MessageInput.ISubscriber, MessageMissionTimeRemaining.ISubscriber, MessagePlayer.ISubscriber, MessageUnitBorn.ISubscriber, MessageUnitReadyToDie.ISubscriber
    {
        /// <summary>
        /// Filled by CacheFinalSequences. Before gameplay has loaded it is empty, so
        /// GetFinalSequence returns null for every type.
        /// </summary>
        protected List<FinalSequence> _sequences = new List<FinalSequence>();

        protected virtual void Awake()
        {
            this.SubscribeToEvents();
            // Result starts as None so that SetObjectiveResult accepts the first result.
            this.Result = ObjectiveResult.None;
        }

        private void CacheFinalSequences()
        {
            // All four availability checks return true, so every kind of sequence is created.
            if (this.IsBulletCamAvailable())
            {
                this._sequences.Add(BulletCamera.Create());
            }
            if (this.IsIntelScenePossible())
            {
                this._sequences.Add(IntelCutsceneSequence.Create());
            }
            if (this.IsPVPWinSceneAvailable())
            {
                this._sequences.Add(PVPWinSequence.Create());
            }
            if (this.IsBombSceneAvailable())
            {
                this._sequences.Add(BombObjectiveSequence.Create());
            }
            // The end and fail sequences are added unconditionally.
            this._sequences.Add(EndSequence.Create());
            this._sequences.Add(PlayerFailSequence.Create());
        }

        protected bool CanStartIntelCutscene()
        {
            List<PlayerNode> source;
            // Only open missions can get the intel cutscene; challenge missions and any other type
            // return false.
            switch (PrototypeGame.Mission.Ref.mission_type)
            {
                case MissionType.challenge:
                    break;

                case MissionType.open:
                    // Includes inactive children. Returns true if the current room has any
                    // objective node of the intel type.
                    source = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
                    return (source.Find(n => (n.Type == PlayerNode.NodeType.Objective) && (n.NodeObjectiveType == PlayerNode.ObjectiveType.Intel)) != null);

                default:
                    return false;
            }
            return false;
        }

        protected virtual bool CanStartBulletCamera(Unit unit, IWeapon weapon)
        {
            PlayerWeapon weapon2 = weapon as PlayerWeapon;
            // Needs a player weapon of the sniper type and a human target.
            if ((weapon2 == null) || (weapon2.type != WeaponType.Sniper))
            {
                return false;
            }
            return unit.IsHuman;
        }

        public virtual void ChooseObjectiveNodes()
        {
            // Passing null means no node matches, so every objective node in the current room is
            // removed.
            this.RemoveAllOtherObjectiveNodes(null);
        }

        protected virtual void CheckMissionTime(int time)
        {
            // Only a negative time fails the mission, so 0 seconds left does not. The queued
            // sequences are reset first so that the fail sequence replaces them.
            if (time < 0)
            {
                this.ResetFinalSequence();
                PlayerFailSequence finalSequence = this.GetFinalSequence<PlayerFailSequence>();
                finalSequence.SetFailReason(false);
                this.AddFinalSequence(finalSequence);
                this.SetObjectiveResult(ObjectiveResult.TimerExpired);
            }
        }

        private bool IsBombSceneAvailable()
        {
            return true;
        }

        private bool IsBulletCamAvailable()
        {
            return true;
        }

        private bool IsIntelScenePossible()
        {
            return true;
        }

        private bool IsPVPWinSceneAvailable()
        {
            return true;
        }

        protected virtual bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return false;
        }

        protected virtual void OnDestroy()
        {
            this.UnsubscribeFromEvents();
        }

        public void OnGameplayLoaded()
        {
            this.CacheFinalSequences();
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if ((inputType == MessageInput.Type.Exit) && pressed)
            {
                // Pressing Exit forfeits the mission.
                this.SetObjectiveResult(ObjectiveResult.Forfeit);
            }
        }

        public void OnMissionTimeRemaining(int time)
        {
            this.CheckMissionTime(time);
        }

        protected virtual void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, Action onDeath)
        {
            // Non-objective units die at once, with no final sequence.
            onDeath();
        }

        protected virtual void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, Action onDeath)
        {
            // Clears any previously queued sequences so this kill's sequences replace them.
            this.ResetFinalSequence();
            if (this.CanStartBulletCamera(unit, weapon))
            {
                BulletCamera finalSequence = this.GetFinalSequence<BulletCamera>();
                // The bullet camera is given onDeath instead of it being invoked here.
                finalSequence.Init(hitable, onDeath);
                this.AddFinalSequence(finalSequence);
            }
            else
            {
                onDeath();
            }
            // After the optional bullet camera, exactly one of the intel, PVP-win or end sequences
            // is queued.
            if (this.CanStartIntelCutscene())
            {
                IntelCutsceneSequence sequence2 = this.GetFinalSequence<IntelCutsceneSequence>();
                this.AddFinalSequence(sequence2);
            }
            else if (PrototypeGame.Mission.IsPVP)
            {
                // The PVP-win sequence needs a PVPSafeController in the scene; without one, the
                // ordinary end sequence is used.
                PVPSafeController component = UnityEngine.Object.FindObjectOfType(typeof(PVPSafeController)) as PVPSafeController;
                if (component != null)
                {
                    PVPWinSequence sequence3 = this.GetFinalSequence<PVPWinSequence>();
                    sequence3.Init(component);
                    this.AddFinalSequence(sequence3);
                }
                else
                {
                    EndSequence sequence4 = this.GetFinalSequence<EndSequence>();
                    this.AddFinalSequence(sequence4);
                }
            }
            else
            {
                EndSequence sequence = this.GetFinalSequence<EndSequence>();
                this.AddFinalSequence(sequence);
            }
        }

        public void OnPlayer(MessagePlayer.Type messageType)
        {
            if (messageType == MessagePlayer.Type.Died)
            {
                this.ResetFinalSequence();
                PlayerFailSequence item = this._sequences.Find(sequence => sequence is PlayerFailSequence) as PlayerFailSequence;
                item.SetFailReason(true);
                this.AddFinalSequence(item);
                // If a result was already set, the fail sequence still replaces the queued
                // sequences, but the result stays as it was.
                this.SetObjectiveResult(ObjectiveResult.PlayerDied);
            }
        }

        public virtual void OnUnitBorn(Unit unit, bool isWarState)
        {
        }

        public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Wraps the actual destruction so that a sequence or handler can decide when it
            // happens.
            Action onDeath = delegate {
                unit.Destruct(weapon, damage, hitable);
            };
            // Player units die immediately. All other units wait a frame and are then sorted by
            // IsObjectiveKill.
            if (unit is PlayerUnit)
            {
                onDeath();
            }
            else
            {
                base.StartCoroutine(this.UnitReadyToDieCoroutine(unit, weapon, hitable, onDeath));
            }
        }

        protected void RemoveAllLinksOnPlayerNode(UnitNode unlinkNode)
        {
            List<UnitNode> list = this.GetRoomNodes().GetAll(new NodeTypeSpecification<PlayerNode>());
            foreach (PlayerNode node in list)
            {
                UnitNodeLink item = null;
                // Keeps the last link that points at the node and removes it after the loop, so
                // Links is not changed while it is being enumerated. At most one link per player
                // node is removed.
                foreach (UnitNodeLink link2 in node.Links)
                {
                    if (link2.LinkedNode == unlinkNode)
                    {
                        item = link2;
                    }
                }
                if (item != null)
                {
                    node.Links.Remove(item);
                }
            }
        }

        protected void AddFinalSequence(FinalSequence sequence)
        {
            GameplayController.ObjectiveController.AddFinalSequence(sequence);
        }

        protected T GetFinalSequence<T>() where T: FinalSequence
        {
            return (this._sequences.Find(seq => seq is T) as T);
        }

        protected List<PlayerNode> GetAllObjectiveNodes(PlayerNode.ObjectiveType type)
        {
            List<UnitNode> all = this.GetRoomNodes().GetAll(new NodePlayerTypeObjectiveSpecification(type));
            // Entries that are not PlayerNode become null.
            return all.ConvertAll<PlayerNode>(node => node as PlayerNode);
        }

        private List<PlayerNode> GetAllObjectiveNodes()
        {
            List<UnitNode> all = this.GetRoomNodes().GetAll(new NodePlayerTypeSpecification(PlayerNode.NodeType.Objective));
            return all.ConvertAll<PlayerNode>(node => node as PlayerNode);
        }

        protected PlayerNode GetObjectiveNode(PlayerNode.ObjectiveType type)
        {
            return (this.GetRoomNodes().Get(new NodePlayerTypeObjectiveSpecification(type)) as PlayerNode);
        }

        private RoomNodes GetRoomNodes()
        {
            return GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.Nodes;
        }

        protected void RemoveAllOtherObjectiveNodes(PlayerNode playerNode)
        {
            List<PlayerNode> allObjectiveNodes = this.GetAllObjectiveNodes();
            foreach (PlayerNode node in allObjectiveNodes)
            {
                if (node != playerNode)
                {
                    this.RemoveNode(node);
                }
            }
        }

        protected void RemoveAllOtherObjectiveNodes(PlayerNode.ObjectiveType type1, PlayerNode.ObjectiveType type2)
        {
            List<PlayerNode> allObjectiveNodes = this.GetAllObjectiveNodes();
            foreach (PlayerNode node in allObjectiveNodes)
            {
                // Keeps objective nodes of either of the two types and removes the rest.
                if ((node.NodeObjectiveType != type1) && (node.NodeObjectiveType != type2))
                {
                    this.RemoveNode(node);
                }
            }
        }

        protected void RemoveFinishNode()
        {
            UnitNode node = this.GetRoomNodes().Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
            this.RemoveNode(node);
        }

        private void RemoveNode(UnitNode node)
        {
            // First unlinks the node from the player nodes, then takes it out of its parent room's
            // list, then destroys the node component. Unity defers the destroy to the end of the
            // frame.
            this.RemoveAllLinksOnPlayerNode(node);
            node.ParentRoom.GetComponent<Room>().Nodes.GetAllNodes().Remove(node);
            UnityEngine.Object.Destroy(node);
        }

        protected void ResetFinalSequence()
        {
            GameplayController.ObjectiveController.ResetFinalSequence();
        }

        protected void SetObjectiveResult(ObjectiveResult result)
        {
            // The first result wins. Later calls, such as a death after TimerExpired, change
            // nothing here.
            if (this.Result == ObjectiveResult.None)
            {
                Debug.Log("ObjectiveResult = " + result);
                this.Result = result;
                GameMessenger.Get<MessageObjectiveResult>().Send(result);
            }
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
            GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessagePlayer>().Subscribe(this);
            GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
        }

        private void Update()
        {
            // Subclass per-frame checks stop once a result exists.
            if (this.Result == ObjectiveResult.None)
            {
                this.OnUpdate();
            }
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        protected virtual void OnUpdate()
        {
        }

        public virtual void Init(MissionRef missionRef)
        {
        }

        private IEnumerator UnitReadyToDieCoroutine(Unit unit, IWeapon weapon, Hitable hitable, Action onDeath)
        {
            // Waits until the end of the frame before deciding whether this was an objective kill.
            yield return new WaitForEndOfFrame();
            if (this.IsObjectiveKill(unit, weapon, hitable))
            {
                this.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            }
            else
            {
                this.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            }
        }

        public ObjectiveResult Result { get; private set; }

        protected PlayerUnit Protagonist
        {
            get
            {
                return GameplayController.PlayerController.Protagonist;
            }
        }

        /// <summary>
        /// Defaults to false; subclasses override it.
        /// </summary>
        public virtual bool LoopedClosetMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Defaults to true; subclasses override it.
        /// </summary>
        public virtual bool CanChangeFrontline
        {
            get
            {
                return true;
            }
        }
    }
}
