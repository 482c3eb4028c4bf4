/*
 * Drives the player's third-person camera rig each frame. Update undoes the previous collision
 * push, raycasts along the protagonist's look direction to report aimed-at destructible actors,
 * and advances the roll and arrival-drag timers. LateUpdate reads the parent's local offset and
 * runs UpdatePosition, which picks a tracking point from the protagonist's current and target
 * player nodes, offsets it in GetCameraDestinationPosition, smooths the rig toward it, rotates it
 * in UpdateCameraRotation, then pushes the camera in front of occluders in
 * DispatchCameraCollisions. Messenger callbacks supply the HUD state, the last finished node and
 * whether the player steers the camera; SetControl(false) freezes everything.
 */
namespace Zenmetor.ContractKiller3
{
    using Actor;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerCameraController : CameraController, Message.ISubscriber, MessageHUDState.ISubscriber, MessagePlayerControllCamera.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
    {
        /// <summary>
        /// Gap kept between the camera and an occluder hit point; it also lengthens the occlusion
        /// ray by the same amount.
        /// </summary>
        public float CollisionBias = 0.1f;

        /// <summary>
        /// Limits used while running between frontlines: z is the distance from the player beyond
        /// which the camera is pulled forward, y the height above the player beyond which it is
        /// lowered, and x the sideways shift.
        /// </summary>
        public Vector3 CameraOffsetOnRunning;

        /// <summary>
        /// Forward offset over time applied after the arrival drag starts; its last key's time sets
        /// how long the drag lasts.
        /// </summary>
        public AnimationCurve CameraOffsetCurveOnArriving;

        /// <summary>
        /// Roll angle sampled against the controller's lifetime; only its per-frame change is
        /// applied, and only while switching frontlines.
        /// </summary>
        public AnimationCurve CameraRotationCurveOnRunning;

        public Camera Camera;

        public LayerMask _enemiesLayerMask;

        public LayerMask _cameraOccludersMask;

        public Transform HandsRoot;

        public Camera FirstPersonCamera;

        public float SmoothTime = 0.1f;

        public float ShiftTime = 0.5f;

        /// <summary>
        /// Compared against a squared distance, so a value of 4 means the player model shows only
        /// when the camera is more than 2 units from the tracking point.
        /// </summary>
        public float SpringLength = 1f;

        /// <summary>
        /// Height added to node positions when they are used as look-at targets.
        /// </summary>
        public float PlayerNodesHeight = 1f;

        public float MaxNodesCount = 3f;

        /// <summary>
        /// Distance from the node being left over which the running offsets ramp from 0 to full
        /// strength.
        /// </summary>
        public float DistanceForOffsetOnLeaving = 2f;

        /// <summary>
        /// Fraction of the arrival distance covered (0..1) at which the forward arrival drag
        /// begins.
        /// </summary>
        public float ProgressOnDragStart = 0.8f;

        /// <summary>
        /// Distance to the target node over which the running offsets fade back to 0.
        /// </summary>
        public float DistanceForOffsetOnArriving = 2f;

        [SerializeField]
        private AnimationClip _cameraSwitchAnimation;

        [SerializeField]
        private AnimationClip _cameraZoomAnimation;

        [SerializeField]
        private AnimationClip _camera3ToZoomAnimation;

        public IRotationProvider RotationProvider;

        /// <summary>
        /// First non-transitional start node of the next room, set when the last finished node is a
        /// Finish node.
        /// </summary>
        private UnitNode _nextRoomStartNode;

        /// <summary>
        /// Last node reported by MessagePlayerNodeChangeFinished; this can differ from the
        /// traveling behaviour's CurrentNode that UpdatePosition reads.
        /// </summary>
        private PlayerNode _currentNode;

        /// <summary>
        /// Last visibility passed to SetPlayerModelVisibility, so the call happens only when it
        /// changes.
        /// </summary>
        private bool _lastVisibility;

        private HUDState _currentState;

        private Animation _cameraAnimation;

        private AnimationState _cameraSwitchAnimationState;

        private AnimationState _cameraZoomAnimationState;

        private AnimationState _camera3ToZoomAnimationState;

        /// <summary>
        /// Set when the last finished node is a Finish node; cleared only in player-controlled mode
        /// once that node is not transitional. While set, the auto camera looks at the unit centre
        /// and skips the running roll.
        /// </summary>
        private bool _isRunningBetweenRooms;

        private bool _playerControllCamera;

        private bool _controlDisabled;

        private PlayerController _playerController;

        /// <summary>
        /// The rig parent's local position, read in each LateUpdate and added to the destination
        /// point.
        /// </summary>
        private Vector3 _cameraShift;

        /// <summary>
        /// How far the last collision pass moved the camera forward; Update moves it back by this
        /// amount before the next pass.
        /// </summary>
        private float _lastDelta;

        private Camera _camera;

        private PlayerCameraAngleDamper _angleDamper;

        private RaycastHit _hit;

        private LayerMask _currentLayerMask;

        private MessageAimingToDestructable _message;

        /// <summary>
        /// Previous sample of CameraRotationCurveOnRunning; the difference to the new sample is
        /// stored in _runningRotationDeltaAngle.
        /// </summary>
        private float _runningRotationAngle;

        private float _runningRotationDeltaAngle;

        private float _controllerLifeTime;

        /// <summary>
        /// Remaining arrival-drag time in seconds; counts down in Update, and while it is above
        /// zero the arrival curve is applied.
        /// </summary>
        private float _arriveCameraDragTime;

        /// <summary>
        /// Stops the drag from restarting during the same arrival; cleared once the timer runs out
        /// and no arrival is in progress.
        /// </summary>
        private bool _arriveDragStarted;

        public Animation CameraAnimation
        {
            get
            {
                return this._cameraAnimation;
            }
        }

        public AnimationState CameraSwitchAnimationState
        {
            get
            {
                return this._cameraSwitchAnimationState;
            }
        }

        public AnimationState CameraZoomAnimationState
        {
            get
            {
                return this._cameraZoomAnimationState;
            }
        }

        public AnimationState Camera3ToZoomAnimationState
        {
            get
            {
                return this._camera3ToZoomAnimationState;
            }
        }

        public Vector3 lastUpdatedCameraPosition { get; private set; }

        private void Awake()
        {
            this._runningRotationAngle = 0f;
            this._controllerLifeTime = 0f;
            // Must be set before PrepareAnimationObjects, which reads the Animation component from
            // this camera.
            this._camera = this.GetComponentInChildren<Camera>();
            this._angleDamper = this.GetComponent<PlayerCameraAngleDamper>();
            this.PrepareAnimationObjects();
            this._playerController = GameplayController.PlayerController;
            Assertion.Check(this._playerController != null, "Cannot find PlayerController on scene");
            LayerMask enemiesLayerMask = this._enemiesLayerMask;
            int num = (int) this._enemiesLayerMask;
            // Adds the enemy team's layers to the configured mask with a bitwise OR; the result
            // becomes both the stored mask and the active raycast mask.
            LayerMask mask = enemiesLayerMask = (LayerMask) (num | ((int) TeamManager.Instance.GetTeamMask(Team.Enemy)));
            this._enemiesLayerMask = enemiesLayerMask;
            this._currentLayerMask = mask;
            this._message = GameMessenger.Get<MessageAimingToDestructable>();
            // Each subscription here has a matching Unsubscribe in OnDestroy.
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessagePlayerControllCamera>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerControllCamera>().Unsubscribe(this);
            this._cameraAnimation = null;
            this._cameraSwitchAnimationState = null;
            this._cameraZoomAnimationState = null;
            this._camera3ToZoomAnimationState = null;
            this._playerController = null;
            this._camera = null;
            this._message = null;
            this._angleDamper = null;
            this._currentNode = null;
        }

        private void Update()
        {
            if (this._controlDisabled)
            {
                return;
            }
            float evaluate = this.CameraRotationCurveOnRunning.Evaluate(this._controllerLifeTime);
            this._runningRotationDeltaAngle = evaluate - this._runningRotationAngle;
            this._runningRotationAngle = evaluate;
            Transform transform = this._camera.transform;
            // Moves the camera back along its view axis by the distance the last collision pass
            // pushed it, so the pass in LateUpdate does not build on its own earlier correction.
            transform.position = transform.position - this._lastDelta * this._camera.transform.forward;
            // Screen point (0,0) at zero depth is used as the ray origin for the aim check.
            Vector3 vector = this._camera.ScreenToWorldPoint(Vector3.zero);
            Vector3 vector2 = this._playerController.Protagonist.lookingBehaviour.lookDirection;
            Zenmetor.Destructible.Destructible destructible = this.RaycatsToDestructable(vector, vector2);
            DestructibleActor destructibleActor = null;
            if (destructible != null && destructible.enabled)
            {
                destructibleActor = NGUITools.FindInParents<DestructibleActor>(destructible.transform);
            }
            // A message goes out each frame the ray lands on an enabled destructible with a
            // DestructibleActor parent; no message is sent when it misses.
            if (destructibleActor != null)
            {
                this._message.Send(destructibleActor);
            }
            // The lifetime keeps growing while control is enabled and is the time input for the
            // running-roll curve.
            this._controllerLifeTime += Time.deltaTime;
            if (this._arriveCameraDragTime > 0f)
            {
                this._arriveCameraDragTime -= Time.deltaTime;
            }
        }
        
        private void LateUpdate()
        {
            if (this._controlDisabled)
            {
                return;
            }
            // Read here rather than in Update so that GetCameraDestinationPosition uses the offset
            // of the current frame.
            this._cameraShift = base.transform.parent.localPosition;
            this.UpdatePosition();
        }
        
        public void OnHUDStateChanged(HUDState state)
        {
            this._currentState = state;
            // Any HUD state change restores the ray mask to the enemies mask built in Awake.
            this._currentLayerMask = this._enemiesLayerMask;
        }
        
        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            this._currentNode = node;
        }
        
        public void OnPlayerCameraControllStateChanged(bool controlling)
        {
            this._playerControllCamera = controlling;
        }
        
        public void SetControl(bool enable)
        {
            this._controlDisabled = !enable;
            // Enabling only clears the flag; the stopped animation states stay disabled.
            if (!enable)
            {
                this._cameraSwitchAnimationState.enabled = false;
                this._cameraZoomAnimationState.enabled = false;
                this._camera3ToZoomAnimationState.enabled = false;
                this._cameraAnimation.Stop();
            }
        }
        
        /// <summary>
        /// Casts from the camera toward the unit's aim point and returns true when the first
        /// destructible hit is not the unit's own, including when the ray hits nothing with a
        /// Hitable.
        /// </summary>
        public bool IsBehindObstacle(Unit unit)
        {
            Vector3 vector = this._camera.ScreenToWorldPoint(Vector3.zero);
            Vector3 centerPos = unit.aimPoint - vector;
            Zenmetor.Destructible.Destructible destructible = this.RaycatsToDestructable(vector, centerPos);
            return unit.destructible != destructible;
        }

        private void PrepareAnimationObjects()
        {
            this._cameraAnimation = this._camera.GetComponent<Animation>();
            this._cameraSwitchAnimationState = this._cameraAnimation[this._cameraSwitchAnimation.name];
            this._cameraZoomAnimationState = this._cameraAnimation[this._cameraZoomAnimation.name];
            this._camera3ToZoomAnimationState = this._cameraAnimation[this._camera3ToZoomAnimation.name];
            // Only the AnimationStates are kept after lookup by clip name; the clip references are
            // dropped.
            this._cameraSwitchAnimation = null;
            this._cameraZoomAnimation = null;
            this._camera3ToZoomAnimation = null;
        }
        
        /// <summary>
        /// Returns a look-at point for the target node. For a Finish node it is the first linked
        /// node raised by PlayerNodesHeight, or zero when there are no links. On the same frontline
        /// as the current node it is their raised midpoint pushed 3 units along their average
        /// forward. Otherwise it averages every player node in the target's room whose frontline is
        /// at or beyond the target's. It returns zero when there is no target node.
        /// </summary>
        private Vector3 CalcNodesCenter()
        {
            Vector3 zero = Vector3.zero;
            PlayerNode playerNode = this._playerController.Protagonist.travelingBehaviour.TargetNode as PlayerNode;
            PlayerNode playerNode2 = this._playerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            if (playerNode)
            {
                if (playerNode.Type == PlayerNode.NodeType.Finish)
                {
                    if (playerNode.Links.Count > 0)
                    {
                        zero = playerNode.Links[0].LinkedNode.transform.position;
                        zero.y += this.PlayerNodesHeight;
                    }
                }
                else if (playerNode2 != null && playerNode2.Frontline == playerNode.Frontline)
                {
                    // Example: nodes at (0,0,0) and (2,0,0) with a height of 1 give (2,2,0)/2 =
                    // (1,1,0) before the forward push.
                    zero += playerNode2.transform.position + playerNode.transform.position;
                    zero.y += this.PlayerNodesHeight * 2f;
                    zero /= 2f;
                    Vector3 normalized = (playerNode2.transform.forward + playerNode.transform.forward).normalized;
                    zero += normalized * 3f;
                }
                else
                {
                    int num = 0;
                    Room component = playerNode.ParentRoom.GetComponent<Room>();
                    List<UnitNode> list = component.Nodes.GetAll(new NodeTypeSpecification<PlayerNode>()).FindAll((UnitNode node) => node.Frontline >= playerNode.Frontline);
                    foreach (UnitNode unitNode in list)
                    {
                        zero += unitNode.transform.position;
                        // The height is added once per node, so after the division the average
                        // sits PlayerNodesHeight above the nodes.
                        zero.y += this.PlayerNodesHeight;
                        num++;
                    }
                    zero /= (float)num;
                }
            }
            return zero;
        }
        
        /// <summary>
        /// Averages the positions of the units in the current room and the next room, excluding
        /// sentry guns. With no such units it falls back to CalcNodesCenter, and with no current
        /// room it returns zero.
        /// </summary>
        private Vector3 CalcAIsOrNodesCenter()
        {
            Vector3 zero = Vector3.zero;
            if (this._playerController.Protagonist.roomBehaviour.CurrentRoom != null)
            {
                // Copied into a new list so that AddCollection and RemoveAll do not change the
                // room's own unit list.
                List<Unit> list = new List<Unit>(this._playerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units);
                Room nextRoom = Level.Instance.GetNextRoom(this._playerController.Protagonist.roomBehaviour.CurrentRoom);
                if (nextRoom != null)
                {
                    LangUtils.AddCollection(list, nextRoom.UnitController.Units);
                }
                list.RemoveAll((Unit u) => u is SentryGun.SentryGun);
                if (list.Count != 0)
                {
                    foreach (Unit unit in list)
                    {
                        zero += unit.transform.position;
                    }
                    zero /= (float)list.Count;
                }
                else
                {
                    return this.CalcNodesCenter();
                }
            }
            return zero;
        }
        
        private void UpdatePosition()
        {
            PlayerNode targetNode = this._playerController.Protagonist.travelingBehaviour.TargetNode as PlayerNode;
            PlayerNode currentNode = this._playerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            Vector3 vector;
            if (targetNode != null && currentNode != null)
            {
                // Picks whichever of the two nodes is closer to the player; a tie goes to the
                // target node.
                PlayerNode playerNode = ((this._playerController.Position - targetNode.transform.position).magnitude > (this._playerController.Position - currentNode.transform.position).magnitude) ? currentNode : targetNode;
                vector = playerNode.transform.position + playerNode.transform.forward * playerNode.CameraForwardShift + playerNode.transform.right * playerNode.CameraHorizontalShift;
                // While the auto camera moves between two different nodes, the tracking point
                // blends between both nodes' camera anchors instead of snapping to the nearer one.
                if (!this._playerControllCamera && targetNode != currentNode)
                {
                    float magnitude = (this._playerController.Position - currentNode.transform.position).magnitude;
                    float magnitude2 = (this._playerController.Position - targetNode.transform.position).magnitude;
                    Vector3 currentPoint = currentNode.transform.position + currentNode.transform.forward * currentNode.CameraForwardShift + currentNode.transform.right * currentNode.CameraHorizontalShift;
                    // Each anchor slides toward the player as the player moves away from it and
                    // reaches the player at 2 units. Example: at 1 unit from current and 3 from
                    // target, currentPoint is halfway to the player, targetPoint is fully at the
                    // player (clamped from 1.5), and the blend factor is 1/3.
                    currentPoint = Vector3.Lerp(currentPoint, this._playerController.Position, Mathf.Clamp01(magnitude * 0.5f));
                    Vector3 targetPoint = targetNode.transform.position + targetNode.transform.forward * targetNode.CameraForwardShift + targetNode.transform.right * targetNode.CameraHorizontalShift;
                    targetPoint = Vector3.Lerp(targetPoint, this._playerController.Position, Mathf.Clamp01(magnitude2 * 0.5f));
                    // Vector3.Lerp clamps the factor, so once the player is at least as far from
                    // the current node as from the target, the result is targetPoint.
                    vector = Vector3.Lerp(currentPoint, targetPoint, magnitude / magnitude2);
                }
            }
            else if (targetNode != null)
            {
                vector = targetNode.transform.position + targetNode.transform.forward * targetNode.CameraForwardShift + targetNode.transform.right * targetNode.CameraHorizontalShift;
            }
            else if (currentNode != null)
            {
                vector = currentNode.transform.position + currentNode.transform.forward * currentNode.CameraForwardShift + currentNode.transform.right * currentNode.CameraHorizontalShift;
            }
            else
            {
                vector = this._playerController.Position;
            }
            Vector3 cameraDestinationPosition = this.GetCameraDestinationPosition(vector, currentNode, targetNode);
            Vector3 zero = Vector3.zero;
            base.transform.position = Vector3.SmoothDamp(base.transform.position, cameraDestinationPosition, ref zero, this.SmoothTime);
            this.UpdateCameraRotation(currentNode, targetNode);
            // Receives the unsmoothed destination, so the occlusion ray starts where the rig is
            // heading, not where it is.
            this.DispatchCameraCollisions(cameraDestinationPosition, vector);
        }
        
        /// <summary>
        /// Adds the parent shift to the tracking point, then applies running offsets only when the
        /// auto camera is moving between different frontlines, the current node is not a Finish
        /// node, and the target is not a Finish node with its door already opened.
        /// </summary>
        private Vector3 GetCameraDestinationPosition(Vector3 trackingPoint, PlayerNode currentNode, PlayerNode targetNode)
        {
            Vector3 vector = trackingPoint;
            vector += this._cameraShift;
            if (targetNode != null && currentNode != null)
            {
                if (!this._playerControllCamera && targetNode != currentNode)
                {
                    if (targetNode.Frontline != currentNode.Frontline)
                    {
                        if (currentNode.Type != PlayerNode.NodeType.Finish)
                        {
                            if (targetNode.Type != PlayerNode.NodeType.Finish || !this._playerController.Protagonist.nodeArrivalBehaviour.isDoorOpened)
                            {
                                float magnitude = (vector - this._playerController.Position).magnitude;
                                float runngingProgress = this.GetRunngingProgress(currentNode, targetNode);
                                if (magnitude > this.CameraOffsetOnRunning.z)
                                {
                                    // Example: 5 units from the player with z = 3 and a progress
                                    // of 0.5 moves the camera 1 unit forward.
                                    vector += base.transform.forward * (magnitude - this.CameraOffsetOnRunning.z) * runngingProgress;
                                }
                                // Starts the arrival drag once per arrival, when enough of the
                                // arrival distance is covered and no drag is running.
                                if (this._playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress && this._arriveCameraDragTime <= 0f && !this._arriveDragStarted)
                                {
                                    MatchTargetCurve arriveCurve = this._playerController.Protagonist.nodeArrivalBehaviour.arriveCurve;
                                    float distanceToTarget = this._playerController.Protagonist.rootMotion.GetDistanceToTarget();
                                    // Fraction of the required arrival distance already covered.
                                    // Example: 4 required and 0.6 remaining gives 0.85, which
                                    // passes the default 0.8.
                                    float num = Mathf.Clamp01((arriveCurve.requiredDistanceToCover - distanceToTarget) / arriveCurve.requiredDistanceToCover);
                                    if (num >= this.ProgressOnDragStart)
                                    {
                                        this._arriveDragStarted = true;
                                        this._arriveCameraDragTime = this.CameraOffsetCurveOnArriving.keys[this.CameraOffsetCurveOnArriving.keys.Length - 1].time;
                                    }
                                }
                                if ((vector - this._playerController.Position).y > this.CameraOffsetOnRunning.y)
                                {
                                    // The factor is negative, so the camera moves down by the
                                    // height above the y limit, scaled by progress.
                                    vector += base.transform.up * (this.CameraOffsetOnRunning.y - (vector - this._playerController.Position).y) * runngingProgress;
                                }
                                if (targetNode.Type != PlayerNode.NodeType.Finish)
                                {
                                    // Shifts right by x, or left when the target's overpass is on
                                    // the left; this is skipped when the target is a Finish node.
                                    vector += base.transform.right * this.CameraOffsetOnRunning.x * runngingProgress * ((targetNode.NodeOverpassType != PlayerNode.OverpassType.Left) ? 1f : -1f);
                                }
                            }
                        }
                    }
                }
                if (this._arriveCameraDragTime > 0f)
                {
                    float time = this.CameraOffsetCurveOnArriving.keys[this.CameraOffsetCurveOnArriving.keys.Length - 1].time;
                    // Converts the remaining time to elapsed time along the curve, so the curve
                    // plays from its first key to its last.
                    float time2 = this.CameraOffsetCurveOnArriving.Evaluate(time - this._arriveCameraDragTime);
                    vector += base.transform.forward * time2;
                }
                else if (!this._playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress)
                {
                    // Re-arms the drag only after the arrival ends, so the next arrival can
                    // trigger it again.
                    this._arriveDragStarted = false;
                }
            }
            return vector;
        }
        
        /// <summary>
        /// Returns 0 at either node and rises to 1 mid-run: the smaller of the distance from the
        /// left node over DistanceForOffsetOnLeaving and the distance to the target over
        /// DistanceForOffsetOnArriving, clamped. Example: 1 and 5 units with both settings at 2
        /// give min(0.5, 2.5) = 0.5.
        /// </summary>
        private float GetRunngingProgress(PlayerNode currentNode, PlayerNode targetNode)
        {
            if (currentNode == null || targetNode == null)
            {
                return 0f;
            }
            float num = (currentNode.transform.position - this._playerController.Position).magnitude / this.DistanceForOffsetOnLeaving;
            float num2 = (targetNode.transform.position - this._playerController.Position).magnitude / this.DistanceForOffsetOnArriving;
            return Mathf.Clamp01(Mathf.Min(num, num2));
        }
        
        private void UpdateCameraRotation(PlayerNode currentNode, PlayerNode targetNode)
        {
            Vector3 center = this.CalcAIsOrNodesCenter();
            if (!this._playerControllCamera)
            {
                bool arriveInProgress = this._playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
                bool leavingInProgress = this._playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
                // Reaching a Finish node puts the camera in between-rooms mode and resolves the
                // next room's start node, following first links past transitional nodes.
                if (this._currentNode != null && this._currentNode.Type == PlayerNode.NodeType.Finish)
                {
                    this._isRunningBetweenRooms = true;
                    this._nextRoomStartNode = Level.Instance.GetNextRoom(this._playerController.Protagonist.roomBehaviour.CurrentRoom).Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start));
                    while (this._nextRoomStartNode.IsTransitional)
                    {
                        this._nextRoomStartNode = this._nextRoomStartNode.Links[0].LinkedNode;
                    }
                }
                // While arriving at a Finish node, the camera faces along that node's forward
                // direction.
                if (targetNode != null && targetNode.Type == PlayerNode.NodeType.Finish && arriveInProgress)
                {
                    base.transform.rotation = this._angleDamper.GetRotation(targetNode.transform.forward);
                }
                else if (arriveInProgress || ((targetNode != null && this._currentNode != null && targetNode.Frontline == this._currentNode.Frontline) || this._isRunningBetweenRooms))
                {
                    base.transform.rotation = this._angleDamper.GetRotation((center - base.transform.position).normalized);
                }
                else if (this._currentNode != null && targetNode != null && leavingInProgress && this._currentNode.Type != PlayerNode.NodeType.Finish)
                {
                    if (targetNode.Frontline != this._currentNode.Frontline)
                    {
                        this._angleDamper.GetRotation(this._currentNode.transform.forward);
                    }
                    else
                    {
                        base.transform.rotation = this._angleDamper.GetRotation(this._playerController.Protagonist.transform.forward);
                    }
                }
                else
                {
                    base.transform.rotation = this._angleDamper.GetRotation(this._playerController.Protagonist.transform.forward);
                }
                // Copies the camera rotation to the protagonist's look orientation, so the aim ray
                // in Update follows the auto camera.
                this._playerController.Protagonist.lookingBehaviour.lookOrientation = base.transform.rotation;
                // The roll is applied only when changing frontlines and not between rooms, scaled
                // by running progress so it fades in and out at the nodes.
                if (this._currentNode == null || targetNode == null || targetNode.Frontline != this._currentNode.Frontline)
                {
                    if (!this._isRunningBetweenRooms)
                    {
                        float runngingProgress = this.GetRunngingProgress(currentNode, targetNode);
                        base.transform.Rotate(Vector3.forward, this._runningRotationDeltaAngle * runngingProgress);
                    }
                }
            }
            else
            {
                if (this._isRunningBetweenRooms && !this._currentNode.IsTransitional)
                {
                    this._isRunningBetweenRooms = false;
                }
                // In player-controlled mode an assigned RotationProvider takes precedence over the
                // damped player look direction.
                if (this.RotationProvider != null)
                {
                    base.transform.rotation = this.RotationProvider.GetRotation();
                }
                else
                {
                    base.transform.rotation = this._angleDamper.GetRotation(this._playerController.Look);
                }
            }
        }

        private void DispatchCameraCollisions(Vector3 cameraDestPoint, Vector3 trackingPoint)
        {
            Debug.DrawRay(cameraDestPoint, -this._camera.transform.forward);
            RaycastHit hit;
            // Casts backward from the destination over the current camera distance plus the bias,
            // so occluders between the destination and the camera are found.
            if (Physics.Raycast(cameraDestPoint, -this._camera.transform.forward, out hit, (this._camera.transform.position - cameraDestPoint).magnitude + this.CollisionBias, this._cameraOccludersMask))
            {
                this._camera.transform.forward.Normalize();
                this._lastDelta = (this._camera.transform.position - hit.point - this.CollisionBias * this._camera.transform.forward).magnitude;
                // Puts the camera CollisionBias in front of the hit point along its view
                // direction, and records the move in _lastDelta for Update to reverse.
                this._camera.transform.position = hit.point + this.CollisionBias * this._camera.transform.forward;
            }
            else
            {
                this._lastDelta = 0f;
            }
            HUDState currentState = this._currentState;
            // Visibility toggling happens only in the Normal HUD state; other states keep the last
            // visibility.
            if (currentState == HUDState.Normal)
            {
                bool flag = (trackingPoint - this._camera.transform.position).sqrMagnitude > this.SpringLength;
                if (this._lastVisibility != flag)
                {
                    this._playerController.SetPlayerModelVisibility(flag);
                }
                this._lastVisibility = flag;
            }
            this.lastUpdatedCameraPosition = this._camera.transform.position;
        }
        
        /// <summary>
        /// Casts an unlimited ray against the active mask and returns the destructible of the
        /// Hitable on the first collider hit. It returns null on a miss or when that collider has
        /// no Hitable. The hit is kept in _hit.
        /// </summary>
        private Zenmetor.Destructible.Destructible RaycatsToDestructable(Vector3 pos, Vector3 dir)
        {
            Zenmetor.Destructible.Destructible result = null;
            if (Physics.Raycast(pos, dir, out this._hit, float.PositiveInfinity, this._currentLayerMask))
            {
                Zenmetor.Destructible.Hitable component = this._hit.collider.GetComponent<Zenmetor.Destructible.Hitable>();
                if (component != null)
                {
                    result = component.destructible;
                }
            }
            return result;
        }
    }
}
