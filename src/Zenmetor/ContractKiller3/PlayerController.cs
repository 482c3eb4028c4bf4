/*
 * Drives the player character through a sequence of rooms. A coroutine spread over several frames
 * loads the camera rig, the player unit, sounds, weapon controllers and armor. It then places the
 * unit on the node linked from the first room's Start node, creates the state machine and sets
 * Loaded. After that, Update and the travel-finished handler publish the nearest reachable node on
 * the left, forward and right, and PlayerCanChangeNode gates moves on enemies still standing on
 * frontlines. Rotate turns the look from drag input and clamps it to limits cached from the
 * current node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Door messages are subscribed to only near the end of loading, in SubscribeToEvents, and
    /// dropped all at once in OnDestroy.
    /// </summary>
    public class PlayerController : MonoBehaviour, ICameraDataProvider,
        Message.ISubscriber,
        MessageDoorClosed.ISubscriber,
        MessagePlayerStartOpeningDoor.ISubscriber
    {
        public bool Loaded { get; private set; }
        public PlayerWeaponController WeaponController { get; private set; }
        public PlayerUsableWeaponController ConsumableWeaponController { get; private set; }
        public PlayerUnit Protagonist { get; private set; }
        public PlayerCameraController PlayerCameraController { get; private set; }
        public Camera FirstPersonCamera { get; private set; }
        /// <summary>
        /// Zero when no armor is equipped, because InitArmor leaves _currentArmor null in that
        /// case.
        /// </summary>
        public float CurrentArmorSufferedDamage { get { return _currentArmor != null ? _currentArmor.GetSufferedDamage() : 0; } }
        /// <summary>
        /// Read from the player reference data near the end of LoadingCoroutine; zero until then.
        /// </summary>
        public float TimeToSpecialIdleMin
        {
            get { return _timeToSpecialIdleMin; }
        }
        public float TimeToSpecialIdleMax
        {
            get { return _timeToSpecialIdleMax; }
        }
        /// <summary>
        /// False from Awake until the first room change. It is cleared when a door starts opening
        /// and set again when the unit enters a new room.
        /// </summary>
        public bool isPlayerVisibleForEnemies { get; private set; }

        /// <summary>
        /// Holds the nearest reachable linked node per side and is rebuilt by
        /// NotifyAboutAvailableDirections. A null value means nothing can be reached on that side.
        /// </summary>
        Dictionary<PlayerNodeLink.SideType, PlayerNode> sides;

        /// <summary>
        /// Null until loading ends, so every PlayerStateIs check returns false before then.
        /// </summary>
        PlayerStateMachine _playerStateMachine;

        /// <summary>
        /// Look-clamp thresholds recomputed on each node arrival from the node's MaxAngles. The Y
        /// values are sines of the up and down limits, compared with the look's vertical component.
        /// The XZ values are cosines of the horizontal limits, compared with the flat look's angle
        /// to the node's forward.
        /// </summary>
        float MaxCameraYTopDotProduct;
        float MaxCameraYBotDotProduct;
        float MaxCameraXZRightDotProduct;
        float MaxCameraXZLeftDotProduct;
        /// <summary>
        /// The current node's limits in degrees, as the clamps read them: x is left, y is right, z
        /// is up and w is down.
        /// </summary>
        Vector4 _maxCameraAngles;

        /// <summary>
        /// Returned by Look, and written back as the unit's look orientation each time it arrives
        /// at a node.
        /// </summary>
        Vector3 _cameraLookDirection;

        bool _playerMoved;

        float _timeToSpecialIdleMin;
        float _timeToSpecialIdleMax;

        Armor _currentArmor;

        PlayerSounds _sounds;
        StepSound _stepSounds;

        MessageAvailableDirectionsChanged _messageAvailableDirectionsChanged;

        /// <summary>
        /// All three keys exist from the start, so NotifyAboutAvailableDirections can index them
        /// freely and always sends exactly three messages.
        /// </summary>
        public PlayerController()
       {
          sides = new Dictionary<PlayerNodeLink.SideType, PlayerNode>()
          {
             {PlayerNodeLink.SideType.Left, null},
             {PlayerNodeLink.SideType.Forward, null},
             {PlayerNodeLink.SideType.Right, null},
          };
       }

        /// <summary>
        /// Every door opening hides the player from enemies. Only at a room's Finish node does it
        /// also remove that room's ShadowLight object at once, activate the following room if one
        /// exists, and report the finished room to analytics.
        /// </summary>
        public void OnPlayerStartOpeningDoor(PlayerNode node)
        {
            isPlayerVisibleForEnemies = false;

            if (node.Type == PlayerNode.NodeType.Finish)
            {
                Room nextRoom = Level.Instance.GetNextRoom(node.ParentRoom.GetComponent<Room>());
                ShadowLight doorShadow = node.ParentRoom.GetComponentInChildren<ShadowLight>();
                if (doorShadow != null)
                {
                    DestroyImmediate(doorShadow.gameObject);
                }
                if (nextRoom != null)
                {
                    nextRoom.Activate();
                }
                Analytics.Calculator.PlayerFinishRoom();
            }
        }

        /// <summary>
        /// Once a door closes behind the player, the room before the given one is destroyed if it
        /// exists.
        /// </summary>
        public void OnDoorClosed(Room room)
        {
            Room prevRoom = Level.Instance.GetPrevRoom(room);
            if (prevRoom != null)
            {
                prevRoom.Destroy();
            }
        }

        /// <summary>
        /// Handler for the unit's room-changed event, which LoadingCoroutine hooks up.
        /// </summary>
        public void PlayerChangedRoom(Room newRoom)
        {
            isPlayerVisibleForEnemies = true;
            newRoom.Activate();
            GameMessenger.Get<MessagePlayerChangedRoom>().Send(newRoom);
        }

        void PlayerDied(DestructibleActor player, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
        }

        /// <summary>
        /// Sends the new health on every hit. The hit position is sent only when a weapon with a
        /// transform caused it.
        /// </summary>
        void PlayerRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            GameMessenger.Get<MessageUnitHealthChanged>().Send(Protagonist);
            if(weapon != null)
            {
                if(weapon.transform != null)
                {
                    GameMessenger.Get<MessagePlayerHitByProjectile>().Send(weapon.transform.position);
                }
            }
        }

        void Awake()
        {
            Loaded = false;
            // Fetched once so that the per-frame Update calls reuse the same message object.
            _messageAvailableDirectionsChanged = GameMessenger.Get<MessageAvailableDirectionsChanged>();
            isPlayerVisibleForEnemies = false;
        }

        void Start()
        {
            StartCoroutine(LoadingCoroutine());
        }

        /// <summary>
        /// The order of steps matters. The camera controller and the unit must exist before the
        /// weapon controllers, event hooks and armor use them. The initial Rotate needs the unit's
        /// look behaviour. Loaded is set only after the state machine exists, so Update stays idle
        /// until every piece is in place.
        /// </summary>
        IEnumerator LoadingCoroutine()
        {
            yield return new WaitForEndOfFrame();
            _sounds = new PlayerSounds();
            _sounds.Init();
            yield return new WaitForEndOfFrame();
            LoadPlayerCameraController();

            Protagonist = PlayerLoader.LoadPlayer();

            InitPlayer(Protagonist);

            // Animator speed is held at zero while the start pose is prepared and restored by
            // PopAnimatorSpeed once the flags are set.
            Protagonist.animationBehaviour.PushAnimatorSpeed(0f);

            Protagonist.Activate();

            _stepSounds = new StepSound();
            _stepSounds.Init(_sounds, Protagonist);
            yield return new WaitForEndOfFrame();

            ConsumableWeaponController = PlayerUsableWeaponController.Create(gameObject, Protagonist);
            PlayerNodeMarks.Create(gameObject);
            yield return new WaitForEndOfFrame();

            WeaponController = gameObject.AddComponent<PlayerWeaponController>();
            WeaponController.Init(Protagonist);

            Protagonist.roomBehaviour.roomChangedEvent += PlayerChangedRoom;
            Protagonist.destructedEvent += PlayerDied;
            Protagonist.destructible.receiveDamageEvent += PlayerRecievedDamage;

            InitArmor(Protagonist);
            GameMessenger.Get<MessageUnitHealthChanged>().Send(Protagonist);

            yield return new WaitForEndOfFrame();
            SubscribeToEvents();

            Vector3 protagonistStartAngle = Protagonist.transform.rotation.eulerAngles;
            // Passes the unit's starting yaw into Rotate as a horizontal drag, which Rotate scales
            // by Config.DragSensitivity.x.
            Rotate(new Vector2(protagonistStartAngle.y, 0));
            yield return new WaitForEndOfFrame();

            UnitNode startNode = GetStartNode();
            // side is true unless the start node's overpass type is Left, and isStanding copies
            // the node's standing flag.
            Protagonist.animationBehaviour.animator.SetBool("side", !(startNode as PlayerNode).NodeOverpassType.Equals(PlayerNode.OverpassType.Left));
            Protagonist.animationBehaviour.animator.SetBool("isStanding", (startNode as PlayerNode).IsStandingNode);
            Protagonist.animationBehaviour.PopAnimatorSpeed();
            Protagonist.travelingBehaviour.PlaceOnNode(startNode);

            // Seeds the look direction with the start node's forward, so the direct
            // TravelingToNodeFinished call below orients the unit along it.
            _cameraLookDirection = startNode.transform.forward;

            Protagonist.travelingBehaviour.travelFinishedEvent += TravelingToNodeFinished;
            // Called directly so that cover, direction markers and camera limits are set up for
            // the start node as well.
            TravelingToNodeFinished(Protagonist.travelingBehaviour.CurrentNode);

            // Parsed with the invariant culture, so a decimal point reads the same under every
            // device locale.
            _timeToSpecialIdleMin = float.Parse(Model.PlayerRef.GetString(Env.play.reference, "player_idle_special_time_min"), CultureInfo.InvariantCulture);
            _timeToSpecialIdleMax = float.Parse(Model.PlayerRef.GetString(Env.play.reference, "player_idle_special_time_max"), CultureInfo.InvariantCulture);
            yield return new WaitForEndOfFrame();

            CreateAndInitStateMachine();

            Loaded = true;
            // Takes over the look direction from the unit once it is fully set up.
            _cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;

            // Removes the scene object named Curtain when loading completes.
            Destroy(GameObject.Find("Curtain"));

            HideInCover(true);

            yield return new WaitForEndOfFrame();
            GameMessenger.Get<PlayerLoadedMessage>().Send();
        }

        /// <summary>
        /// Relies on LoadingCoroutine having created _sounds and WeaponController.
        /// </summary>
        void OnDestroy()
        {
            _sounds.Release();
            _sounds = null;

            UnsubscribeFromEvents();
            WeaponController.Cleanup();

            if (Protagonist && Protagonist.travelingBehaviour != null)
            {
                Protagonist.travelingBehaviour.travelFinishedEvent -= TravelingToNodeFinished;
            }
        }
        /// <summary>
        /// Instantiates the view controller prefab, then caches the camera controller beneath it
        /// and the Camera on its child named FirstPersonCamera.
        /// </summary>
        void LoadPlayerCameraController()
        {
            GameObject playerViewControllerGO = Utils.LoadAndInstantiate("Player/Prefabs/PlayerViewController");
            PlayerViewController viewController = playerViewControllerGO.GetComponent<PlayerViewController>();
            PlayerCameraController = viewController.GetComponentInChildren<PlayerCameraController>();
            FirstPersonCamera = Utils.FindChildTransform(viewController.transform, "FirstPersonCamera").GetComponent<Camera>();
        }

        /// <summary>
        /// Does nothing until loading finishes. After that, each frame copies the unit's look
        /// direction and republishes the available directions.
        /// </summary>
        void Update()
        {
            if (!Loaded)
            {
                return;
            }
            if (IsPlayerMoving())
            {
                _cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;
            }
            else
            {
                _cameraLookDirection = Protagonist.lookingBehaviour.lookDirection;
            }
            NotifyAboutAvailableDirections(Protagonist.travelingBehaviour.CurrentNode);
        }
        public bool CanReload()
        {
            return WeaponController.CanReload();
        }
        public bool CanThrow(Model.CountableItem.Type type)
        {
            // True while the rules report at least one item of the given type.
            return Env.play.rules.GetAmount(type) > 0;
        }

        public void Reload(Action onReloadFinished)
        {
            WeaponController.StartReloading(onReloadFinished);
        }

        public void AbortReload()
        {
            WeaponController.AbortReloading();
        }

        public void SwitchWeaponInFirstPersonView()
        {
            WeaponController.SwitchWeapon(null);
            PlaySound(PlayerSounds.Sound.Swap);
        }

        public void SwitchWeaponInThirdPersonView(Action onWeaponChangeFinished)
        {
            WeaponController.SwitchWeapon(onWeaponChangeFinished);
            PlaySound(PlayerSounds.Sound.Swap);
        }

        public void InstantSwitchWeaponInThirdPersonView()
        {
            WeaponController.InstantSwitchWeapon();
        }

        /// <summary>
        /// Visible puts the model on the Ally layer, moves the weapon back to its third-person
        /// attachment, and makes the first-person camera clear nothing. Hidden puts the model on
        /// the Invisible layer and clears depth only.
        /// </summary>
        public void SetPlayerModelVisibility(bool visible)
        {
            int layer;
            if (visible)
            {
                layer = LayerMask.NameToLayer("Ally");
                (Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
                FirstPersonCamera.clearFlags = CameraClearFlags.Nothing;
            }
            else
            {
                layer = LayerMask.NameToLayer("Invisible");
                FirstPersonCamera.clearFlags = CameraClearFlags.Depth;
            }
            Utils.SetObjectLayer(Protagonist.gameObject, layer);
        }

        public Vector3 Position
        {
            get { return Protagonist.transform.position; }
        }

        public Vector3 Scale
        {
            get { return Protagonist.transform.localScale; }
        }

        public Vector3 Look
        {
            get { return _cameraLookDirection; }
        }

        /// <summary>
        /// Takes the target of the current node's first link, so it needs a node with at least one
        /// link.
        /// </summary>
        PlayerNode GetAnyNextNode()
        {
            return Protagonist.travelingBehaviour.CurrentNode.Links[0].LinkedNode as PlayerNode;
        }

        /// <summary>
        /// Finds the Start-type node in the first room and returns the node its first link points
        /// to, which is where the player is placed.
        /// </summary>
        UnitNode GetStartNode()
        {
            UnitNode startNode = Level.Instance.Rooms[0].Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start));
            return startNode.Links[0].LinkedNode;
        }

        /// <summary>
        /// Sets max HP from the equipped base descriptor and both run damage multipliers from
        /// reference data. The casts assume the unit's destructible is a PlayerDestructible.
        /// </summary>
        private void InitPlayer(PlayerUnit player)
        {
            player.destructible.maxHP = Env.play.GetEquippedBaseDescriptor().player_health;
            (player.destructible as PlayerDestructible).damage_multiplier_on_side_run = float.Parse(Model.PlayerRef.GetString(Env.play.reference, "damage_multiplier_on_side_run"), CultureInfo.InvariantCulture);
            (player.destructible as PlayerDestructible).damage_multiplier_on_forward_run = float.Parse(Model.PlayerRef.GetString(Env.play.reference, "damage_multiplier_on_forward_run"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The equipped armor's id and suffered damage are copied into a new ArmorData, so the
        /// in-level Armor works on its own record object. With no armor equipped, _currentArmor
        /// stays null.
        /// </summary>
        private void InitArmor(PlayerUnit player)
        {
            _currentArmor = null;
            Game.Server.ArmorData equippedArmor = Env.play.rules.gameState.Inventory.GetEquippedArmor();
            if (equippedArmor != null)
            {
                ArmoredDestructible armoredDestructible = player.destructible as ArmoredDestructible;
                Game.Server.ArmorData armorData = new Game.Server.ArmorData();
                armorData.Id = equippedArmor.Id;
                armorData.SufferedDamage = equippedArmor.SufferedDamage;
                _currentArmor = new Armor(armorData);
                armoredDestructible.ApplyArmor(_currentArmor);
            }
        }

        private void CreateAndInitStateMachine()
        {
            // Added last during loading, and every state query below reads it.
            _playerStateMachine = gameObject.AddComponent<PlayerStateMachine>();
        }

        public void HideInCover(bool hide)
        {
            if (hide)
            {
                Protagonist.coveringBehaviour.HideInCover();
            }
            else
            {
                Protagonist.coveringBehaviour.UnhideInCover();
            }
        }

        public void PlaySound(PlayerSounds.Sound sound)
        {
            _sounds.Play(sound);
        }

        public void StopSound(PlayerSounds.Sound sound)
        {
            _sounds.Stop(sound);
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageDoorClosed>().Subscribe(this);
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// A move is refused from a Finish node whose exit door is still closed. A move within the
        /// same frontline is allowed otherwise. A move to another frontline needs the objective's
        /// CanChangeFrontline flag and no enemies on any frontline from the current one up to, but
        /// not including, the target. Example: current frontline 1, target 3, two enemies on
        /// frontline 2 gives false. A target on a lower frontline skips the loop, so only the flag
        /// decides.
        /// </summary>
        public bool PlayerCanChangeNode(UnitNode targetNode)
        {
            PlayerNode currentNode = (Protagonist.travelingBehaviour.CurrentNode as PlayerNode);
            Room nodeRoom = currentNode.ParentRoom.GetComponent<Room>();

            if (currentNode.Type == PlayerNode.NodeType.Finish && !nodeRoom.ExitDoorOpened)
            {
                return false;
            }

            bool nextNodeIsBeyondEnemy = GameplayController.ObjectiveController.Objective.CanChangeFrontline;

            for (int i = currentNode.Frontline; i < targetNode.Frontline; i++)
            {
                int enemyCount = nodeRoom.FrontlineController.EnemiesCountOnFrontline(i);

                if (enemyCount > 0)
                {
                    nextNodeIsBeyondEnemy = false;
                }
            }

            // && binds tighter than ||, so equal frontlines return true regardless of the flag.
            if (targetNode.Frontline == currentNode.Frontline || nextNodeIsBeyondEnemy && targetNode.Frontline != currentNode.Frontline)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The stand-up sound plays and the start is announced before the travel begins.
        /// </summary>
        public void MoveToNode(PlayerNode targetNode)
        {
            PlaySound(PlayerSounds.Sound.StandUp);
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Send(targetNode);
            Protagonist.travelingBehaviour.MoveToNode(targetNode, 1f);
        }

        /// <summary>
        /// Restores the saved look, returns to cover except at Finish nodes, republishes
        /// directions, then caches this node's limits as thresholds. Example: MaxAngles.z = 30
        /// gives a top threshold of sin 30° = 0.5, so a look whose vertical component exceeds 0.5
        /// is clamped. MaxAngles.x = 60 gives a left threshold of cos 60° = 0.5.
        /// </summary>
        void TravelingToNodeFinished(UnitNode targetNode)
        {
            Protagonist.lookingBehaviour.lookOrientation = Quaternion.LookRotation(_cameraLookDirection);
            if ((targetNode as PlayerNode).Type != PlayerNode.NodeType.Finish)
            {
                HideInCover(true);
            }
            NotifyAboutAvailableDirections(targetNode);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(targetNode as PlayerNode);
            PlayerNode pn = targetNode as PlayerNode;
            _maxCameraAngles = pn.MaxAngles;
            MaxCameraYTopDotProduct = Mathf.Sin(pn.MaxAngles.z * Mathf.Deg2Rad);
            MaxCameraYBotDotProduct = -Mathf.Sin(pn.MaxAngles.w * Mathf.Deg2Rad);
            MaxCameraXZLeftDotProduct = Mathf.Cos(pn.MaxAngles.x * Mathf.Deg2Rad);
            MaxCameraXZRightDotProduct = Mathf.Cos(pn.MaxAngles.y * Mathf.Deg2Rad);
        }

        /// <summary>
        /// Clears the three sides, then for each link that passes the checks keeps the linked node
        /// nearest by squared distance on its side. While the player is moving, no link passes, so
        /// all three sides are sent as null.
        /// </summary>
        void NotifyAboutAvailableDirections(UnitNode node)
        {
            sides[PlayerNodeLink.SideType.Left] = null;
            sides[PlayerNodeLink.SideType.Forward] = null;
            sides[PlayerNodeLink.SideType.Right] = null;
            foreach (UnitNodeLink nodeLink in node.Links)
            {
                bool allowToShow = !IsPlayerMoving();
                if (allowToShow && !PlayerCanChangeNode(nodeLink.LinkedNode))
                {
                    allowToShow = false;
                }
                if (allowToShow)
                {
                    PlayerNodeLink.SideType side = GetSide(node, nodeLink.LinkedNode);
                    if (sides[side] == null || SqrMagnitude(node, nodeLink.LinkedNode) < SqrMagnitude(node, sides[side]))
                    {
                        sides[side] = nodeLink.LinkedNode as PlayerNode;
                    }
                }
            }

            foreach (KeyValuePair<PlayerNodeLink.SideType, PlayerNode> side in sides)
            {
                _messageAvailableDirectionsChanged.Send(side.Key, side.Value);
            }
        }

        /// <summary>
        /// Any node on a higher frontline counts as Forward. Otherwise the sign of the offset along
        /// this node's right axis decides: positive gives Right, zero or negative gives Left.
        /// </summary>
        PlayerNodeLink.SideType GetSide(UnitNode node, UnitNode linkedNode)
        {
            if (linkedNode.Frontline > node.Frontline)
            {
                return PlayerNodeLink.SideType.Forward;
            }

            return Vector3.Dot(node.transform.right, linkedNode.transform.position - node.transform.position) > 0 ? PlayerNodeLink.SideType.Right : PlayerNodeLink.SideType.Left;
        }

        /// <summary>
        /// Squared distance is enough to compare which node is nearer, and it needs no square root.
        /// </summary>
        float SqrMagnitude(UnitNode node, UnitNode other)
        {
            return (node.transform.position - other.transform.position).sqrMagnitude;
        }

        /// <summary>
        /// Applies yaw around world up and pitch around the axis perpendicular to the look and up,
        /// then clamps both to the current node's limits. Example: delta (10, 0) with horizontal
        /// sensitivity 2 turns 20 degrees before clamping. With no current node, the rotation is
        /// kept unclamped.
        /// </summary>
        public void Rotate(Vector2 delta)
        {
            Vector3 rotationAxis = Vector3.Cross(Protagonist.lookingBehaviour.lookDirection, Vector3.up);
            float verticalMouseDrag = delta.y * Config.DragSensitivity.y;
            float horizontalMouseDrag = delta.x * Config.DragSensitivity.x;

            Protagonist.lookingBehaviour.lookOrientation = Quaternion.AngleAxis(horizontalMouseDrag, Vector3.up)
                    * Quaternion.AngleAxis(verticalMouseDrag, rotationAxis) * Protagonist.lookingBehaviour.lookOrientation;

            if (Protagonist.travelingBehaviour.CurrentNode == null)
            {
                return;
            }

            Vector3 clampedLookDirection = Protagonist.lookingBehaviour.lookDirection;
            clampedLookDirection = CorrectYLookDirection(clampedLookDirection);
            clampedLookDirection = CorrectXZLookDirection(clampedLookDirection);
            Protagonist.lookingBehaviour.lookOrientation = Quaternion.LookRotation(clampedLookDirection);
        }

        /// <summary>
        /// When the look is steeper than the up or down limit, the horizontal part is pitched by
        /// exactly MaxAngles.z or minus MaxAngles.w and normalized, which pins the look to that
        /// limit. A look straight up or down has no horizontal part, so it is returned unchanged.
        /// </summary>
        private Vector3 CorrectYLookDirection(Vector3 lookDirection)
        {
            Vector3 rotationAxis = Vector3.Cross(lookDirection, Vector3.up);
            Vector3 horizontalLook = lookDirection;
            horizontalLook.y = 0f;
            if (rotationAxis == Vector3.zero || horizontalLook == Vector3.zero)
            {
                return lookDirection;
            }

            if (Vector3.Dot(lookDirection, Vector3.up) > MaxCameraYTopDotProduct)
            {
                return (Quaternion.AngleAxis(_maxCameraAngles.z, rotationAxis) * horizontalLook).normalized;
            }
            if (Vector3.Dot(lookDirection, Vector3.up) < MaxCameraYBotDotProduct)
            {
                return (Quaternion.AngleAxis(-_maxCameraAngles.w, rotationAxis) * horizontalLook).normalized;
            }

            return lookDirection;
        }

        private Vector3 CorrectXZLookDirection(Vector3 lookDirection)
        {
            Vector3 flatLook = lookDirection;
            flatLook.y = 0f;
            Transform currentNodeTransform = Protagonist.travelingBehaviour.CurrentNode.transform;
            float currentAngleDotProduct;
            // True when the flat look has a positive component along the node's right axis.
            bool rightSide = Vector3.Dot(flatLook, currentNodeTransform.right) > Vector3.Dot(flatLook, -currentNodeTransform.right);
            if (rightSide)
            {
                currentAngleDotProduct = MaxCameraXZRightDotProduct;
            }
            else
            {
                currentAngleDotProduct = MaxCameraXZLeftDotProduct;
            }

            // A cosine below the threshold means the flat look has turned past the allowed angle
            // from the node's forward.
            if (Vector3.Dot(flatLook.normalized, currentNodeTransform.forward) < currentAngleDotProduct)
            {
                //initial correction, to prevent PingPong look
                Quaternion axisAngle = Quaternion.identity;
                if (rightSide)
                {
                    axisAngle = Quaternion.AngleAxis(_maxCameraAngles.y, Vector3.up);
                }
                else
                {
                    axisAngle = Quaternion.AngleAxis(-_maxCameraAngles.x, Vector3.up);
                }

                // The node's forward is turned by exactly the limit, then scaled so the original y
                // is kept and the length stays near one. Example: y = 0.6 gives a horizontal
                // length of sqrt(1.00001 - 0.36), about 0.8.
                Vector3 correctedFlatLook = axisAngle * currentNodeTransform.forward
                    * Mathf.Sqrt(1.00001f - lookDirection.y * lookDirection.y);
                correctedFlatLook.y = lookDirection.y;
                return correctedFlatLook;
            }
            return lookDirection;
        }

        /// <summary>
        /// Every state query returns false until the state machine exists.
        /// </summary>
        public bool IsPlayerMoving()
        {
            return PlayerStateIs<PlayerStateProperty.IMoving>();
        }

        public bool IsPlayerAbleToSwitchWeapon()
        {
            return PlayerStateIs<PlayerStateProperty.IAbleToSwitchWeapon>();
        }

        public bool IsPlayerInScope()
        {
            return PlayerStateIs<PlayerStateInScope>();
        }

        public bool IsPlayerInFirstPersonView()
        {
            return PlayerStateIs<PlayerStateFirstPerson>();
        }

        /// <summary>
        /// In first-person, scope or transition states, the aim origin is half a unit below the
        /// camera controller. In all other states it is the unit's own aim point.
        /// </summary>
        public Vector3 AimpointTargeter()
        {
            if (PlayerStateIs<PlayerStateFirstPerson>() || PlayerStateIs<PlayerStateInScope>() || PlayerStateIs<PlayerStateTransition>())
            {
                return PlayerCameraController.transform.position - 0.5f * Vector3.up;
            }
            return Protagonist.aimPoint;
        }

        public bool PlayerInTransitionState()
        {
            return PlayerStateIs<PlayerStateTransition>();
        }

        /// <summary>
        /// T can be a concrete state class or a property interface, because the test is a plain
        /// type check on the current state.
        /// </summary>
        private bool PlayerStateIs<T>()
        {
            if (_playerStateMachine != null && _playerStateMachine.State is T)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls are dropped unless UNITY_EDITOR is defined. Draws the look ray in red and its
        /// projection onto the start height in blue.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void DrawDebugData()
        {
            Vector3 rayStart = Position + 0.5f * Vector3.up;
            Vector3 rayEnd = rayStart + Look;
            Debug.DrawLine(rayStart, rayEnd, Color.red);
            Debug.DrawLine(rayStart, rayEnd - new Vector3(0, rayEnd.y - rayStart.y, 0), Color.blue);
        }
    }
}
