/*
 * MonoBehaviour that prepares, places and runs one loaded room scene. Awake resets the transform,
 * strips cameras, registers with Level, may drop transparent renderers and sorts the lights. Setup
 * picks the node set and finds the enter and exit connection points. It must run before ConnectTo
 * and SpawnDoors, which use those points and Nodes. Init adds the unit and frontline controllers
 * and subscribes to door-opened messages, and Activate, which relies on them, spawns units and
 * sets the shadow shader keyword. ConnectTo moves and turns this room so its enter point meets the
 * previous room's exit, and SpawnDoors places doors at both points and at leftover inactive
 * points.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Room : MonoBehaviour, Message.ISubscriber, MessageDoorOpened.ISubscriber
    {
        private const string UNUSED_DOOR_PARENT_NAME = "UnusedDoors";
        private const string UNUSED_DOOR_NAME_TEMPLATE = "UnusedDoor";
        private const float MIN_DISTANCE_BETWEEN_DOORS = 5.0f;

        public RoomNodes Nodes { get; private set; }
        public RoomUnitController UnitController { get; private set; }
        public RoomFrontlineController FrontlineController { get; private set; }
        public TicketSystem TicketSystem { get; private set; }
        public ShadowLight ShadowLight;
        public bool IsSniper
        {
            get
            {
                // Looked up by this game object's name on every read.
                return Env.play.reference.Get<RoomRef>(this.name).sniper;
            }
        }

        public PostProcessConfiguration PostProcessConfiguration;


        public List<Light> RealLights = new List<Light>();
        public List<Light> LensLights = new List<Light>();

        RoomWaveSet _roomSetup;
        RoomConnectionPoint _enterPoint;
        RoomConnectionPoint _exitPoint;

        /// <summary>
        /// Empty marker objects made by StoreUnusedDoorPoints, one per inactive connection point.
        /// </summary>
        List<GameObject> _unusedRoomConnectionPoints = new List<GameObject>();
        /// <summary>
        /// World positions of every door CreateDoor has placed; SpawnUnusedDoors measures spacing
        /// against them.
        /// </summary>
        List<Vector3> _spawnedDoorPositions = new List<Vector3>();

        /// <summary>
        /// Both matrices stay identity until SetNavigationPivot runs, so the conversions return
        /// their input unchanged before that.
        /// </summary>
        Matrix4x4 _roomToNavMatrix = Matrix4x4.identity;
        Matrix4x4 _navToRoomMatrix = Matrix4x4.identity;

        public static void LoadAdditive(string roomSceneName)
        {
            Application.LoadLevelAdditive(roomSceneName);
        }

        /// <summary>
        /// This room is the one that moves; roomToConnectTo stays where it is.
        /// </summary>
        public void ConnectTo(Room roomToConnectTo)
        {
            var prevRoom = roomToConnectTo;
            var nextRoom = this;

            var connectionPointA = prevRoom._exitPoint;
            var connectionPointB = nextRoom._enterPoint;

            // Example: exit at (10,0,0) and enter at (2,0,0) give an offset of (8,0,0), which
            // moves this room so the two points coincide.
            var poitnToPointOffset = connectionPointA.transform.position - connectionPointB.transform.position;

            nextRoom.transform.position += poitnToPointOffset;

            // Quaternion.Angle is never negative; the rotation step is skipped when the two points
            // already face the same way.
            var angleBetweenRotations = Quaternion.Angle(connectionPointA.transform.rotation, connectionPointB.transform.rotation);

            if (Mathf.Abs(angleBetweenRotations) > float.Epsilon)
            {
                var relativeRotation = Quaternion.Inverse(connectionPointB.transform.rotation) * connectionPointA.transform.rotation;
                float angle;
                Vector3 axis;
                relativeRotation.ToAngleAxis(out angle, out axis);

                // Turning about the enter point, which now sits on the exit point, keeps the
                // joined points together while the room rotates.
                nextRoom.transform.RotateAround(connectionPointB.transform.position, axis, angle);
            }
        }

        public void SetNavigationPivot(NavigationPivot pivot)
        {
            // A point is first taken into this room's local space and then placed at the same
            // local offset from the pivot; _navToRoomMatrix undoes that mapping.
            _roomToNavMatrix = pivot.transform.localToWorldMatrix * this.transform.worldToLocalMatrix;
            _navToRoomMatrix = _roomToNavMatrix.inverse;
        }

        public Vector3 RoomToNav(Vector3 p)
        {
            // MultiplyPoint3x4 applies the translation, while RoomVectorToNav uses MultiplyVector,
            // which ignores it, so directions are only rotated and scaled.
            return _roomToNavMatrix.MultiplyPoint3x4(p);
        }

        public Vector3 RoomVectorToNav(Vector3 v)
        {
            return _roomToNavMatrix.MultiplyVector(v);
        }

        public Vector3 NavToRoom(Vector3 p)
        {
            return _navToRoomMatrix.MultiplyPoint3x4(p);
        }

        void Test(Vector3 p)
        {
            GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            box.transform.position = _roomToNavMatrix.MultiplyPoint(p);
        }

        public Vector3 GetEnterPosition()
        {
            return _enterPoint.transform.position;
        }

        public void Activate()
        {
            // The object is activated before units are spawned into it.
            this.gameObject.SetActive(true);

            UnitController.SpawnAllUnits();

            GameplayController.ObjectiveController.Objective.ChooseObjectiveNodes();

            GameMessenger.Get<MessageRoomActivated>().Send(this);

            // GetComponentInChildren skips inactive children by default. Shader keywords set this
            // way are global, so every material switches.
            if (null == GetComponentInChildren<ShadowLight>())
            {
                Shader.DisableKeyword("SHADOWS_ON");
            }
            else
            {
                Shader.EnableKeyword("SHADOWS_ON");
            }
        }

        public void Destroy()
        {
            Object.Destroy(this.gameObject);
        }

        public bool ExitDoorOpened { get; private set; }

        /// <summary>
        /// Pairs with the subscribe in Init.
        /// </summary>
        public void OnDestroy()
        {
            GameMessenger.Get<MessageDoorOpened>().Unsubscribe(this);
        }

        protected void Awake()
        {
            // Fix up position to Vector3.zero - anoher fix needed to keep areas on wrong positions.

            this.gameObject.transform.position = Vector3.zero;
            // Cameras are removed with DestroyImmediate, so they are gone before Level sees the
            // room.
            this.gameObject.transform.rotation = Quaternion.identity;

            DestroyRoomCameras(this.gameObject);
            Level.Instance.RegisterRoom(this);

            RemoveAlphaBlendObjects();

            CollectLights();
        }

        /// <summary>
        /// Each light falls into exactly one case, tested in order: a name containing "Real" wins
        /// first, then a LensEffect, then a ShadowLight. Real and lens lights are switched off and
        /// kept in lists. The shadow light stays on, and the last one found is the one stored.
        /// Every other light is destroyed.
        /// </summary>
        void CollectLights()
        {
            var lights = new List<Light>(GetComponentsInChildren<Light>());

            lights.ForEach(l =>
            {
                if (l.name.Contains("Real"))
                {
                    l.gameObject.SetActive(false);
                    RealLights.Add(l);
                }
                else if (l.gameObject.GetComponent<LensEffect>() != null)
                {
                    l.gameObject.SetActive(false);
                    LensLights.Add(l);
                }
                else if(l.GetComponent<ShadowLight>() != null)
                {
                    this.ShadowLight = l.GetComponent<ShadowLight>();
                }
                else
                {
                    Destroy(l.gameObject);
                }
            });
        }

        void RemoveAlphaBlendObjects()
        {
            // Runs only when the current quality level asks for it; the search includes inactive
            // children.
            if ((Env.qualitySettings != null) && Env.qualitySettings.Quality.currentQuality.removeAlphaObjectsFromLevel)
            {
                foreach(var renderer in GetComponentsInChildren<Renderer>(true))
                {
                    foreach (var material in renderer.sharedMaterials)
                    {
                        if (material.GetTag("Queue", false) == "Transparent")
                        {
                            // A renderer goes on its first material tagged Transparent; the break
                            // stops a second Destroy for the same renderer.
                            Destroy(renderer);
                            break;
                        }
                    }
                }
            }
        }

        private void Start()
        {            

        }

        /// <summary>
        /// Must run before Activate, which uses UnitController.
        /// </summary>
        public void Init()
        {
            UnitController = this.gameObject.AddComponent<RoomUnitController>();
            FrontlineController = this.gameObject.AddComponent<RoomFrontlineController>();
            TicketSystem = new TicketSystem(new TicketSettings());

            GameMessenger.Get<MessageDoorOpened>().Subscribe(this);

            this.gameObject.AddComponent<RoomNodeVisualizer>();
            this.ExitDoorOpened = false;
        }

        public void SpawnDoors()
        {

            if (_exitPoint != null)
            {
                var door = CreateDoor("_exit", _exitPoint.transform.position, _exitPoint.transform.rotation);
                // Nodes must already be set by Setup; this takes the first node whose player type
                // is Finish.
                var finishNode = Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish)) as PlayerNode;
                // put links from finish node to reversed finish node of another room
                var thisRoomnodes = door.GetComponentsInChildren<PlayerNode>();
                for (int i = 0; i < thisRoomnodes.Length; ++i)
                {
                    thisRoomnodes[i].SetParentRoom(this.gameObject);
                    // A link to a door node is added only where that node's overpass type matches
                    // the finish node's entrance type, and any such link marks the finish node
                    // transitional.
                    if (finishNode.EntranceType == thisRoomnodes[i].NodeOverpassType)
                    {
                        var link = UnitNode.CreateLink<PlayerNodeLink>(thisRoomnodes[i]);
                        finishNode.Links.Add(link);
                        finishNode.IsTransitional = true;
                    }
                }
            }

            if (_enterPoint != null)
            {
                var door = CreateDoor("_enter", _enterPoint.transform.position, _enterPoint.transform.rotation);

                // Do not show entrance doors for the very first room.
                if (Level.Instance.GetPrevRoom(this) != null)
                {
                    door.MarkAsStartedAndHide();
                }
            }

            // Runs after the enter and exit doors so their positions count in the spacing check.
            SpawnUnusedDoors();
        }

        private AutomatedDoor CreateDoor(string namePostfix, Vector3 pos, Quaternion rot)
        {
            // The door prefab path comes from the RoomRef found by this room's name.
            GameObject doorGameObject = Utils.LoadAndInstantiate(Env.play.reference.Get<RoomRef>(this.name).door_prefab_path);
            doorGameObject.name += namePostfix;
            doorGameObject.transform.parent = this.transform;
            doorGameObject.transform.position = pos;
            doorGameObject.transform.rotation = rot;

            AutomatedDoor door = doorGameObject.GetComponentInChildren<AutomatedDoor>();
            door.SetParentRoom(this);

            // Recorded after placement, so the list holds world positions.
            _spawnedDoorPositions.Add(doorGameObject.transform.position);

            return door;
        }

        public WeaponType[] GetAvailableWeapons()
        {
            return _roomSetup.GetAvailableWeapons();
        }

        public CountableItem.Type[] GetAvailableConsumables()
        {
            return _roomSetup.GetAvailableConsumables();
        }

        #region MessageDoorOpened.ISubscriber implementation

        /// <summary>
        /// Every door-opened message reaches every subscribed room; only the message naming this
        /// room sets the flag.
        /// </summary>
        public void OnDoorOpened(Room room)
        {
            if (this == room)
            {
                this.ExitDoorOpened = true;
            }
        }

        #endregion


        public void Setup(RoomWaveSet roomSetup)
        {

            // A null NodeSet picks a random active set; otherwise the set is chosen by name.
            if (roomSetup.NodeSet == null)
            {
                Nodes = RoomNodes.Create(this.gameObject, new NodeSetSelectorRandom());
            } else
            {
                Nodes = RoomNodes.Create(this.gameObject, new NodeSetSelectorImplicit(roomSetup.NodeSet));
            }

            // Runs after the selector has deactivated the discarded node sets, so their connection
            // points count as inactive here.
            StoreUnusedDoorPoints();

            // Only the chosen set is searched; each lookup takes the first active point of that
            // type or returns null.
            _enterPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Enter);
            _exitPoint = FindConnectionPoint(Nodes.GetNodesSet().gameObject, RoomConnectionPoint.PointType.Exit);
            _roomSetup = roomSetup;
        }

        private void StoreUnusedDoorPoints()
        {
            // Parented to this room, so the markers move with it in ConnectTo.
            GameObject unusedDoorsParentGameObject = new GameObject(UNUSED_DOOR_PARENT_NAME);
            unusedDoorsParentGameObject.transform.parent = this.transform;

            RoomConnectionPoint[] connectionPoints = GetComponentsInChildren<RoomConnectionPoint>(true);
            foreach (RoomConnectionPoint connectionPoint in connectionPoints)
            {
                if (!connectionPoint.gameObject.activeInHierarchy)
                {
                    // The markers copy position and rotation, so they outlast the discarded node
                    // sets, whose destruction the selector has already queued.
                    GameObject unusedDoorGameObject = new GameObject(UNUSED_DOOR_NAME_TEMPLATE);
                    unusedDoorGameObject.transform.position = connectionPoint.transform.position;
                    unusedDoorGameObject.transform.rotation = connectionPoint.transform.rotation;
                    unusedDoorGameObject.transform.parent = unusedDoorsParentGameObject.transform;

                    _unusedRoomConnectionPoints.Add(unusedDoorGameObject);
                }
            }
        }

        private void SpawnUnusedDoors()
        {
            foreach (GameObject unusedRoomConnectionPoint in _unusedRoomConnectionPoints)
            {
                // With no doors placed, DistanceToClosestDoor returns float.MaxValue and the point
                // passes. Example: a point 3 units from the exit door is skipped, and one 6 units
                // away gets a door. Each new door joins the list, so later points are also spaced
                // from earlier unused doors.
                if (DistanceToClosestDoor(unusedRoomConnectionPoint.transform.position) > MIN_DISTANCE_BETWEEN_DOORS)
                {
                    CreateDoor("_unused", unusedRoomConnectionPoint.transform.position, unusedRoomConnectionPoint.transform.rotation);
                }
            }
        }

        private float DistanceToClosestDoor(Vector3 fromPos)
        {
            float minDistance = float.MaxValue;
            foreach(Vector3 spawnDoorsPos in _spawnedDoorPositions)
            {
                float distance = Vector3.Distance(fromPos, spawnDoorsPos);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }

            return minDistance;
        }

        /// <summary>
        /// GetComponentsInChildren without the include-inactive flag sees only active points.
        /// </summary>
        private static RoomConnectionPoint FindConnectionPoint(GameObject room, RoomConnectionPoint.PointType pointType)
        {
            var connectionPoints = room.GetComponentsInChildren<RoomConnectionPoint>();
            RoomConnectionPoint resultPoint = null;
            foreach (var connectionPoint in connectionPoints)
            {
                if (connectionPoint.Type == pointType)
                {
                    resultPoint = connectionPoint;
                    break;
                }
            } 
            return resultPoint;
        }

        private static void DestroyRoomCameras(GameObject root)
        {
            DestroyAllChildrenOfType<Camera>(root);
        }

        private static void DestroyAllChildrenOfType<T>(GameObject root) where T : Component
        {
            T[] cameras = root.GetComponentsInChildren<T>();
            foreach (T camera in cameras)
            {
                Debug.Log("removing " + camera);
                // The whole game object holding the component is removed at once, not just the
                // component.
                GameObject.DestroyImmediate(camera.gameObject);
            }
        }
    }
}
