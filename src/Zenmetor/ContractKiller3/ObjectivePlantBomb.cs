/*
 * Runs an objective in which the player plants a required number of bombs at objective nodes, then
 * reaches an exit node. It learns of events through GameMessenger messages. Planting start and
 * interruption toggle a countdown that OnUpdate advances, player health changes while planting
 * push it back, and node changes arm, show or hide the bomb under the current node. When the
 * countdown ends, the bomb is marked activated, the planted count rises and the next target node
 * is tagged after a delay. Reaching the exit, or running out of time after a plant, sets the
 * result and queues final sequences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Localization;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ObjectivePlantBomb : Objective
        , Message.ISubscriber
        , MessageBombPlantingStarted.ISubscriber
        , MessageBombPlantingInterrupted.ISubscriber
        , MessageBombPlanted.ISubscriber
        , MessagePlayerChangedRoom.ISubscriber
        , MessageUnitHealthChanged.ISubscriber
        , MessagePlayerNodeChangeStarted.ISubscriber
        , MessagePlayerNodeChangeFinished.ISubscriber
        , MessagePlayerCanActivateBomb.ISubscriber
        , MessagePlayerMoveToNode.ISubscriber
        , MessageLastUnitDied.ISubscriber
    {
        const string DEFAULT_BOMB_PREFAB_PATH = "Bombs/Prefabs/Bomb";
        const string DEFAULT_BOMB_BUTTON_PREFAB_PATH = "Bombs/Prefabs/BombButton";

        const float MIN_BOMB_ALPHA = 0.3f;

        /// <summary>
        /// Minimum seconds of planting between two damage warnings, enforced through
        /// _timeToShowNextMessage.
        /// </summary>
        const float NEXT_MESSAGE_DELAY = 6.0f;

        /// <summary>
        /// Seconds between completing a plant and choosing and tagging the next bomb node.
        /// </summary>
        const float NEXT_BOMB_NODE_DELAY = 0.5f;

        /// <summary>
        /// Reaching this node sets _waitingForSetResult. It stays null when the level has no
        /// BomberExit node, and then the regular finish node is kept.
        /// </summary>
        PlayerNode _exitNode;
        /// <summary>
        /// The unactivated bomb node with the lowest Frontline, or null when every spawned bomb is
        /// activated; CanChangeFrontline and the tag pulse compare against it.
        /// </summary>
        PlayerNode _nextBombNode;
        /// <summary>
        /// Marker over _nextBombNode's button placement; FindAndMarkNextBombNode destroys and
        /// recreates it, so at most one exists.
        /// </summary>
        MissionTag _tagBomb;

        /// <summary>
        /// Bomb under the node the player currently stands on; it is cleared on leaving a bomb node
        /// and after a completed plant.
        /// </summary>
        Bomb _bomb;
        bool _plantingInProgress;
        /// <summary>
        /// Total planting time in seconds, read once from the rules reference in Awake.
        /// </summary>
        float _activationTimeTotal;
        /// <summary>
        /// Remaining planting time; OnUpdate counts it down and damage pushes it back up, capped at
        /// the total.
        /// </summary>
        float _activationTimeLeft;
        /// <summary>
        /// Fraction of the total time added back per player health change during planting.
        /// </summary>
        float _activationProgressPenalty;

        /// <summary>
        /// Set when the player moves onto the exit node; from then on every OnUpdate rebuilds the
        /// final sequences and sets the result.
        /// </summary>
        bool _waitingForSetResult;
        /// <summary>
        /// Shared countdown that only runs while planting; it gates damage warnings and decides how
        /// long the bomb-planted HUD message stays actual.
        /// </summary>
        float _timeToShowNextMessage;
        List<PlayerNode> _bombNodes = new List<PlayerNode>();

        public int BombsTotalCount { get; private set; }
        public int BombsPlanted    { get; private set; }

        //----------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // Subscribe to messages
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);

            // Init variables
            _bomb                   = null;
            _plantingInProgress     = false;
            // The penalty is a fraction of the total, since DecreasePlantingBombProgress
            // multiplies the two.
            _activationTimeTotal    = RefUtils.GetFloat(Env.play.rules.reference, "bomb_activation_time");
            _activationProgressPenalty  = RefUtils.GetFloat(Env.play.rules.reference, "bomb_progress_penalty_on_damage");
        }
        
        protected override void OnDestroy() 
        {
            // Unsubscribe from all messages
            GameMessenger.UnsubscribeFromAll(this);

            base.OnDestroy();
        }

        //----------------------------------------------------------------------

        public override bool CanChangeFrontline
        {
            // True while the player's current Frontline is below the next bomb node's; e.g. with
            // the next bomb at Frontline 3, the player may advance from 2 but not from 3 until
            // that bomb is planted.
            get { return _nextBombNode == null || GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.Frontline < _nextBombNode.Frontline; }
        }

        public override void Init(MissionRef missionRef)
        {
            // Init total count
            BombsTotalCount = string.IsNullOrEmpty(missionRef.objective_parameter) ? 0 : int.Parse(missionRef.objective_parameter);
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // No kill ever counts toward this objective.
            return false;
        }

        public override void ChooseObjectiveNodes()
        {
            // Remove other types of nodes
            RemoveAllOtherObjectiveNodes(PlayerNode.ObjectiveType.BomberPlant, PlayerNode.ObjectiveType.BomberExit);

            // Find exit node
            _exitNode = GetObjectiveNode(PlayerNode.ObjectiveType.BomberExit);
            // Without an exit node the regular finish node stays in place.
            if (_exitNode != null)
            {
                // Remove finish node
                RemoveFinishNode();
            }

            // Find bomb nodes
            _bombNodes = GetAllObjectiveNodes(PlayerNode.ObjectiveType.BomberPlant);
            // A null result is replaced with an empty list so the loops over _bombNodes still
            // work.
            if (_bombNodes == null)
            {
                _bombNodes = new List<PlayerNode>();
            }

            // Reset current and next bomb nodes
            _bomb = null;
            // Bombs have to be spawned before the search that follows, since
            // FindAndMarkNextBombNode skips nodes with no Bomb component under them.
            _nextBombNode = null;

            // Spawn bombs
            SpawnBombs(GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom);

            // Find the nearest unactivated bomb, mark it, set next node
            FindAndMarkNextBombNode();
        }

        protected override void OnUpdate()
        {
            if (_plantingInProgress)
            {
                _timeToShowNextMessage -= Time.deltaTime;

                _activationTimeLeft -= Time.deltaTime;
                if (_activationTimeLeft < 0.0f)
                {
                    // Complete planting
                    CompletePlantingBomb();
                }
                else
                {
                    // Show progress
                    float progress = 1.0f - _activationTimeLeft / _activationTimeTotal;
                    // progress is 1 - left / total; e.g. a 4 s total with 1 s left sends 0.75. It
                    // is sent every frame until the countdown drops below zero.
                    GameMessenger.Get<MessageBombPlantingProgress>().Send(progress);
                }
            }

            if (_waitingForSetResult)
            {
                // The result depends only on whether all required bombs were planted when the exit
                // was reached.
                ResetFinalSequence();

                // Bombs still missing at the exit count as BombExploded with a losing sequence;
                // e.g. 3 required and 2 planted is a loss.
                if (BombsPlanted < BombsTotalCount)
                {
                    var sequence = GetFinalSequence<BombObjectiveSequence>();
                    sequence.SetVictory(false);
                    AddFinalSequence(sequence);
                    SetObjectiveResult(ObjectiveResult.BombExploded);
                }
                else
                {
                    // On success the intel cutscene, when allowed, is queued before the victory
                    // sequence.
                    if(CanStartIntelCutscene())
                    {
                        var cutscene = GetFinalSequence<IntelCutsceneSequence>();
                        AddFinalSequence(cutscene);
                    }

                    var sequence = GetFinalSequence<BombObjectiveSequence>();
                    sequence.SetVictory(true);

                    AddFinalSequence(sequence);
                    SetObjectiveResult(ObjectiveResult.AllBombsPlanted);
                }
            }
        }

        protected override void CheckMissionTime(int time)
        {
            // After at least one plant, running out of time is a BombExploded loss; with nothing
            // planted the base objective handles the timeout.
            if(time < 0 && BombsPlanted > 0)
            {
                ResetFinalSequence();
                var sequence = GetFinalSequence<BombObjectiveSequence>();
                sequence.SetVictory(false);
                AddFinalSequence(sequence);
                SetObjectiveResult(ObjectiveResult.BombExploded);
            }
            else
            {
                base.CheckMissionTime(time);
            }
        }

        //----------------------------------------------------------------------
        
        public void OnPlayerChangedRoom(Room room)
        {
        }

        public void OnBombPlantingStarted()
        {
            StartPlantingBomb();
        }

        public void OnBombPlantingInterrupted()
        {
            InterruptPlantingBomb();
        }

        /// <summary>
        /// This class both sends MessageBombPlanted (from CompletePlantingBomb) and receives it
        /// here.
        /// </summary>
        public void OnBombPlanted()
        {
            GUIMessage.Message msg = new GUIMessage.Message();
            msg.message = Strings.GetString("LID_BOMB_HAS_BEEN_PLANTED");
            msg.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_bombplanted_message_lifetime");
            msg.priority = 2;
            msg.isActual = () =>
            {
                // The countdown only advances while planting, so this message stays actual until
                // the next planting starts and StartPlantingBomb zeroes it.
                return _timeToShowNextMessage > 0.0f;
            };
            _timeToShowNextMessage = msg.lifeTime;
            GameMessenger.Get<MessageShowHUDMessage>().Send(msg);
        }

        public void OnUnitHealthChanged(DestructibleActor actor)
        {
            PlayerUnit playerUnit = actor as PlayerUnit;
            // Only PlayerUnit health changes matter, and any change counts, not only damage.
            if (playerUnit == null)
            {
                return;
            }

            if (_plantingInProgress)
            {
                // Show warning
                if (_timeToShowNextMessage < 0.0f)
                {
                    // StartPlantingBomb zeroes the countdown and the first planting frame makes it
                    // negative, so the first hit shows a warning. Later hits show one only after
                    // NEXT_MESSAGE_DELAY more seconds of planting.
                    _timeToShowNextMessage = NEXT_MESSAGE_DELAY;

                    GUIMessage.Message msg = new GUIMessage.Message();
                    msg.message = Strings.GetString("LID_KILL_ALL_BEFORE_START_PLANTING_BOMB");
                    msg.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_bombonhit_message_lifetime");
                    msg.priority = 3;
                    msg.isActual = () =>
                    {
                        return _plantingInProgress;
                    };
                    GameMessenger.Get<MessageShowHUDMessage>().Send(msg);
                }
                
                // Example: a 10 s total with a 0.2 penalty adds 2 s, so 9 s left becomes 10 s
                // because of the cap, and 5 s left becomes 7 s.
                DecreasePlantingBombProgress();
            }
        }

        public void OnPlayerMoveToNode(PlayerNode node)
        {
            if(IsExitNode(node))
            {
                // Only flags the exit here; OnUpdate sets the result on later frames.
                _waitingForSetResult = true;
            }

            // The bomb is disarmed and planting interrupted only while the crouching behaviour
            // reports IsStandOnShooting.
            if (!(GameplayController.PlayerController.Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
            {
                return;
            }

            // Reset bomb
            if (_bomb != null)
            {
                _bomb.CanBeActivated = false;
            }

            if (_plantingInProgress)
            {
                InterruptPlantingBomb();
            }
        }
        
        public void OnPlayerNodeChangeStarted(PlayerNode node)
        {
            // The bomb tag reappears whenever the player starts moving, and the arrival handler
            // hides it again at a bomb node.
            if (_tagBomb != null)
            {
                _tagBomb.SetActive(true);
            }
        }

        public void OnLastUnitDied()
        {
            // Enemies are cleared but the next bomb still blocks advancing; the prompt stays
            // actual until planting starts.
            if(!CanChangeFrontline)
            {
                GUIMessage.Message msg = new GUIMessage.Message();
                msg.message = Strings.GetString("LID_PLANT_THE_BOMB_TO_MOVE_FORWARD");
                msg.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_bombkillformove_message_lifetime");
                msg.priority = 4;
                msg.isActual = () =>
                {
                    return !_plantingInProgress;
                };
                GameMessenger.Get<MessageShowHUDMessage>().Send(msg);
            }
        }

        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            if (IsBombNode(node))
            {
                // An already activated bomb is found but not re-armed.
                _bomb = GetBomb(node);
                if (_bomb != null && !_bomb.Activated)
                {
                    _bomb.CanBeActivated = true;
                }
                
                if (_tagBomb != null)
                {
                    _tagBomb.SetActive(false);
                }
            }
            else
            {
                // Reset and hide bomb
                if (_bomb != null)
                {
                    // Leaving a bomb node hides that node's bomb model.
                    _bomb.gameObject.SetActive(false);
                }
                _bomb = null;

                // Show bomb tag
                if (_tagBomb != null)
                {
                    _tagBomb.SetActive(true);
                    // _tagBomb is only created together with a non-null _nextBombNode. The tag
                    // pulses when the player is at most one frontline before the next bomb; e.g.
                    // the next bomb at 3 and the player at 2 gives 3 >= 3.
                    if (node.Frontline + 1 >= _nextBombNode.Frontline)                    {
                        _tagBomb.SetPulse(true);                    }
                }
            }
        }

        public void OnPlayerCanActivateBomb(bool can, bool visible)
        {
            if(_bomb != null)
            {
                // A visible request never reshows an activated bomb, but a hiding request still
                // hides it and sets CanBeActivated.
                if (visible && _bomb.Activated)
                {
                    return;
                }

                _bomb.CanBeActivated = can;
                _bomb.gameObject.SetActive(visible);
            }
        }

        //----------------------------------------------------------------------

        void SpawnBombs(Room room)
        {
            // Get all nodes with bomber plant type
            foreach (PlayerNode node in _bombNodes)
            {
                // The spawned objects are not stored in fields; GetBomb finds them later by
                // searching the node's children.
                SpawnBomb(node);
            }
        }

        void FindAndMarkNextBombNode()
        {
            _nextBombNode = null;

            // Find the nearest unactivated bomb node
            foreach (PlayerNode node in _bombNodes)
            {
                Bomb bomb = GetBomb(node);
                if (bomb == null || bomb.Activated)
                {
                    continue;
                }

                // Keeps the first node with the lowest Frontline and skips ties; e.g. Frontlines
                // 4, 2, 2 select the first node with 2.
                if (_nextBombNode != null && node.Frontline >= _nextBombNode.Frontline)
                {
                    continue;
                }

                _nextBombNode = node;
            }

            // Hide bomb tag
            if (_tagBomb != null)
            {
                // The old tag is destroyed before a new one is created, so there is never more
                // than one.
                MissionTag.Destroy(_tagBomb);
                _tagBomb = null;
            }

            // Show bomb tag
            if (_nextBombNode != null)
            {
                _tagBomb = MissionTag.Create(_nextBombNode.ButtonObjectPlacement.position, MissionTag.IconType.Bomb);
            }
        }

        void SpawnBomb(PlayerNode node)
        {
            // Create prefab
            GameObject buttonGameObject = Utils.LoadAndInstantiate(DEFAULT_BOMB_BUTTON_PREFAB_PATH);
            Assertion.Check(buttonGameObject != null, "Can't create bomb button with name: {0}", DEFAULT_BOMB_BUTTON_PREFAB_PATH);

            // Put button at preset position (empty game object)
            buttonGameObject.transform.parent = node.ButtonObjectPlacement;
            buttonGameObject.transform.localPosition = Vector3.zero;
            buttonGameObject.transform.localRotation = Quaternion.identity;

            // Look at camera
            LookAtTarget lookAtTargetButton = buttonGameObject.GetComponent<LookAtTarget>();
            if(lookAtTargetButton != null)
            {
                lookAtTargetButton.Target = GameplayController.PlayerController.PlayerCameraController.Camera.transform;
            }

            // Create prefab
            GameObject bombGameObject = Utils.LoadAndInstantiate(DEFAULT_BOMB_PREFAB_PATH);
            Assertion.Check(bombGameObject != null, "Can't create bomb model with name: {0}", DEFAULT_BOMB_PREFAB_PATH);

            // Put bomb at preset position (empty game object)
            bombGameObject.transform.parent = node.AttachedObjectPlacement;
            bombGameObject.transform.localPosition = Vector3.zero;
            bombGameObject.transform.localRotation = Quaternion.identity;
        }

        Bomb GetBomb(PlayerNode node)
        {
            // Includes inactive children, so hidden bombs are still found; when there are several,
            // the first returned is used.
            Bomb[] bombs = node.transform.GetComponentsInChildren<Bomb>(true);
            return bombs.Length == 0 ? null : bombs[0];
        }

        bool IsBombNode(PlayerNode node)
        {
            return node.Type == PlayerNode.NodeType.Objective && node.NodeObjectiveType == PlayerNode.ObjectiveType.BomberPlant;
        }

        bool IsExitNode(PlayerNode node)
        {
            return node == _exitNode;
        }

        //----------------------------------------------------------------------

        void StartPlantingBomb()
        {
            GameMessenger.Get<MessageHUDState>().Send(HUDState.PlantingBomb);

            _plantingInProgress = true;
            _timeToShowNextMessage = 0.0f;
            // Restarts from the full time, so progress from an interrupted attempt is not kept.
            _activationTimeLeft = _activationTimeTotal;

            // Hide bomb
            _bomb.gameObject.SetActive(false);
            _tagBomb.SetActive(false);
        } 

        void InterruptPlantingBomb()
        {
            GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);

            // Interrupting only stops the countdown; the remaining time is discarded on the next
            // start.
            _plantingInProgress = false;

            // Show bomb
            _bomb.gameObject.SetActive(true);
        }

        void DecreasePlantingBombProgress()
        {
            _activationTimeLeft += _activationTimeTotal * _activationProgressPenalty;
            if (_activationTimeLeft > _activationTimeTotal)
            {
                _activationTimeLeft = _activationTimeTotal;
            }
        }
        
        /// <summary>
        /// Completes planting bomb.
        /// </summary>
        void CompletePlantingBomb()
        {
            // Stop planting
            GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
            _plantingInProgress = false;

            // Perform some actions when bomb is ready
            _bomb.Activated = true;

            // Compared with BombsTotalCount once the exit is reached.
            ++BombsPlanted;

            // Until this delayed search runs, _nextBombNode and the tag still refer to the node
            // just planted, and CanChangeFrontline still compares against it.
            DelayedCall.ExecuteAfterSeconds(() =>
            {
                FindAndMarkNextBombNode();
            }, NEXT_BOMB_NODE_DELAY);

            GameMessenger.Get<MessageBombPlanted>().Send();

            // Ensure no active bomb remains
            if(_bomb != null)
            {
                // Clearing _bomb stops later messages from re-arming or reshowing the planted
                // bomb.
                _bomb.gameObject.SetActive(false);
                _bomb = null;
            }
        }
    }
}
