/*
 * Moves the player between cover nodes. MoveToNode sets the target, leaves cover and finds a chain
 * of node positions with AnalysePath. Once the leave-node behaviour finishes, it builds a
 * navigation path through the current room and gives it to root motion as a trajectory. While
 * queued, Update checks the distance to the target. Within the arrival distance it starts the
 * arrival animation, sends MessagePlayerArriveToNode and sets _isArrive. The arrival callback then
 * sets the current node, raises travelFinishedEvent and hides in cover except at door nodes.
 * PlaceOnNode puts the actor on a node without any movement.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class PlayerTravelingBehaviour : NodePlacingBehaviour, INodePlacingBehaviour, ITravelingBehaviour {
        private CoveringBehaviour _coveringBehaviour;
        private IRootMotion _rootMotion;
        private IMotionBehaviour _motionBehaviour;

        private PlayerNodeArrivalBehaviour _nodeArrivalBehaviour;
        private PlayerLeaveNodeBehaviour _leaveNodeBehaviour;

        private PlayerNodeLink.CrouchTypesEnum _crouchType;
        private PlayerNodeLink.CrouchingSideEnum _crouchingSide;

        /// <summary>
        /// Recomputed for each move from the chosen node, crouch type and side.
        /// </summary>
        private float _arrivalDistance = 0;
        /// <summary>
        /// Makes arrival run only once per move. The leave-node callback in MoveToNode resets it.
        /// </summary>
        private bool _isArrive = false;

        public event System.Action<UnitNode> travelFinishedEvent;

        public override void Init(Actor.Actor actor) {
            base.Init(actor);
            Assertion.Check(actor is ICharacterCovering);
            _coveringBehaviour = (actor as ICharacterCovering).coveringBehaviour;
            Assertion.Check(actor is IActorMotion);
            _motionBehaviour = (actor as IActorMotion).motionBehaviour;
            _rootMotion = (actor as IActorMotion).rootMotion;
            Assertion.Check(actor is PlayerUnit);
            _nodeArrivalBehaviour = (actor as PlayerUnit).nodeArrivalBehaviour;
            _leaveNodeBehaviour = (actor as PlayerUnit).leaveNodeBehaviour;
        }

        public override void Update() {
            if(_isArrive) {
                return;
            }
            
            if(_rootMotion.GetDistanceToTarget() < _arrivalDistance) {
                _nodeArrivalBehaviour.PerformNodeArrival(_targetNode as PlayerNode, _crouchType, _crouchingSide, () => {
                    // CurrentNode changes only when the arrival animation ends, so during arrival
                    // it still holds the node being left.
                    _currentNode = _targetNode;
                    RiseTravelFinishedEvent(_currentNode);

                    if (!(_targetNode as PlayerNode).IsDoorNode) {
                        _coveringBehaviour.HideInCover();
                    }
                });
                // Sent as soon as arrival starts, before the arrival animation finishes.
                GameMessenger.Get<MessagePlayerArriveToNode>().Send(_targetNode as PlayerNode);
                _isArrive = true;
            }
        }

        public override void PlaceOnNode(UnitNode node) {
            _currentNode = _targetNode = node;
            actor.transform.position = _currentNode.transform.position;
            // Pins XZ to the node, facing its forward rotation, with Y left to physics. The
            // finished event is raised at once.
            _rootMotion.SetXZModeFixedPoint(_currentNode.transform.position, (_currentNode as PlayerNode).NodeForwardRotation);
            _rootMotion.SetYModePhysics();
            RiseTravelFinishedEvent(_currentNode);
        }

        /// <summary>
        /// Searches the current node's links for a route to targetNode. On success, mainLink is the
        /// first link leading there and useNavMesh is the AND of UseNavMesh along the route.
        /// Otherwise corners holds only the target and false is returned.
        /// </summary>
        private bool AnalysePath(UnitNode targetNode, out List<Vector3> corners, out bool useNavMesh, out PlayerNodeLink mainLink) {
            var somePath = true;

            corners = new List<Vector3>();
            useNavMesh = true;

            mainLink = null;

            if (CurrentNode != null) {
                foreach (UnitNodeLink link in CurrentNode.Links)
                    if (AnalysePathLink(targetNode, link, ref corners, ref useNavMesh)) {
                        mainLink = link as PlayerNodeLink;
                        break;
                    }

                // With no route found, the player heads straight for the target position.
                if (corners.Count == 0) {
                    corners.Add(targetNode.transform.position);
                    somePath = false;
                }
            } else {
                Assertion.Fail("travelling behaviour: can not travel when current node is not set - not implemented");
                somePath = false;
            }
            return somePath;
        }

        private bool AnalysePathLink(UnitNode targetNode, UnitNodeLink link, ref List<Vector3> corners, ref bool useNavMesh) {
            UnitNode node = link.LinkedNode;
            Assertion.Check(node != null, "link without linked node, scene graph is broken!");

            // The search goes deeper only through transitional nodes that have links, and it
            // succeeds only when it reaches the target.
            if (node == targetNode || node.Links.Count == 0 || !node.IsTransitional) {
                if (node == targetNode) {
                    // The target is added first, and intermediate nodes are inserted at the front
                    // as the recursion unwinds. For current→A→B with B as target, corners goes
                    // from [B] to [A, B].
                    Assertion.Check(corners.Count == 0, "sanity check");
                    corners.Add(node.transform.position);
                    useNavMesh &= link.UseNavMesh;
                    return true;
                } else {
                    return false;
                }
            } else {
                foreach (UnitNodeLink otherlink in node.Links) {

                    bool result = AnalysePathLink(targetNode, otherlink, ref corners, ref useNavMesh);
                    if (result) {
                        // Transitional nodes of type Finish are passed through but not added as
                        // corners.
                        if ((node as PlayerNode).Type != PlayerNode.NodeType.Finish) {
                            corners.Insert(0, node.transform.position);
                        }

                        // A single link with UseNavMesh false disables the nav mesh for the whole
                        // route.
                        useNavMesh &= link.UseNavMesh;
                        return true;
                    }
                }
            }
            return false;
        }

        protected void RiseTravelFinishedEvent(UnitNode node) {
            if (travelFinishedEvent != null) {
                travelFinishedEvent(node);
            }
        }

        public void MoveToNode(UnitNode targetNode, float speed) {
            List<Vector3> corners;
            bool useNavMesh;
            PlayerNodeLink mainLink;

            Assertion.Check(targetNode != null, "Passed node is null");

            _targetNode = targetNode;
            _motionBehaviour.moveSpeed = speed;

            _coveringBehaviour.UnhideInCover();

            AnalysePath(targetNode, out corners, out useNavMesh, out mainLink);

            // Captured now, because the leave-node callback runs later.
            PlayerNodeLink.CrouchTypesEnum[] crouchingVariants = (mainLink != null) ? mainLink.crouchVariants : null;
            _leaveNodeBehaviour.StartLeaveNode(_currentNode as PlayerNode, _targetNode as PlayerNode, () => {
                // Starting the path at the actor's position lets it begin where the leave-node
                // animation ended.
                corners.Insert(0, actor.transform.position);
                // A random crouch variant is picked from the main link, or Forward when there is
                // none. The side defaults to Right.
                _crouchType = (crouchingVariants != null && crouchingVariants.Length > 0) ? crouchingVariants[Random.Range(0, crouchingVariants.Length)]  : PlayerNodeLink.CrouchTypesEnum.Forward;
                _crouchingSide = (mainLink != null) ? mainLink.crouchingSide : PlayerNodeLink.CrouchingSideEnum.Right;
                Room room = (actor as IActorInRoom).roomBehaviour.CurrentRoom;
                // Corners go through the room's nav conversion, and the exact node position is
                // appended so the trajectory ends on the node.
                var navigation = new Actor.Navigation(room.RoomToNav, room.NavToRoom);
                var roomPath = new List<Vector3>(navigation.CalculatePath(corners.ToArray(), useNavMesh));
                roomPath.Add(_targetNode.transform.position);
                _rootMotion.SetXZModeTrajectory(roomPath.ToArray(), (completed) => {
                    // When the trajectory ends, the behaviour leaves the update queue. If
                    // completed is true, it logs a critical message and calls Update once directly
                    // to attempt arrival.
                    RemoveFromUpdateQue();
                    if (completed) {
                        LoggerSingleton<AppLogger>.Critical("Player not arrival to cover");
                        Update();
                    }
                });

                _rootMotion.SetYModePhysics();
                // The threshold is set and the latch cleared before re-queuing, so Update polls
                // with values for this move.
                _arrivalDistance = _nodeArrivalBehaviour.RequiredNodeArrivalDistance(targetNode as PlayerNode, _crouchType, _crouchingSide);
                _isArrive = false;

                AddToUpdateQue();
            } , mainLink);
        }
    }
}
