/*
 * Per-room component that groups the room's nodes by frontline index and answers enemy placement
 * questions. Start indexes every node from Room.Nodes and records the highest index as
 * LastFrontline, so the Room's Nodes must be set before Start runs. The counting methods scan the
 * room's units. GetFrontlineNodes and GetZoneNodes filter the index, and GetRandomFreeFiringNode
 * searches frontlines for free firing nodes, preferring covered ones, then returns the one closest
 * to the caller's node. The protagonist is fetched from GameplayController on first use and
 * cached.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RoomFrontlineController : MonoBehaviour
    {
        public int LastFrontline { get; private set; }

        /// <summary>
        /// Added to the player's frontline when choosing where enemies fire from; Update resets it
        /// to 0 whenever _waveSpawnTimer is not positive.
        /// </summary>
        private int _enemiesfrontInc = 0;
        private float _waveSpawnTimer = 0;
        private PlayerUnit _protagonist;
        private Dictionary<int, List<UnitNode>> _frontlines = new Dictionary<int, List<UnitNode>>();
        private Room _room;

        /// <summary>
        /// Counts only units flagged for frontline population whose travel or placement target is
        /// on the given frontline. Units with neither interface, or with no behaviour, are not
        /// counted.
        /// </summary>
        public int EnemiesCountOnFrontline(int frontlineIndex)
        {
            int count = 0;
            foreach (var unit in _room.UnitController.Units)
            {
                if (!unit.IsCountedForFrontlinePopulation)
                    continue;

                // The traveler check comes first, so a unit that has both interfaces is judged by
                // its travel target.
                if (unit is IActorTraveler)
                {
                    var enemy = unit as IActorTraveler;

                    if (enemy.travelingBehaviour == null || enemy.travelingBehaviour.TargetNode.Frontline != frontlineIndex)
                        continue;
                    count++;
                }
                else if (unit is IActorPlaceable)
                {
                    var enemy = unit as IActorPlaceable;

                    if (enemy.placingBehaviour == null || enemy.placingBehaviour.TargetNode.Frontline != frontlineIndex)
                        continue;
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Same counting as EnemiesCountOnFrontline, matched on the target node's zone.
        /// </summary>
        public int EnemiesCountOnZone(int zone)
        {
            int count = 0;
            foreach (var unit in _room.UnitController.Units)
            {
                if (!unit.IsCountedForFrontlinePopulation)
                    continue;

                if(unit is IActorTraveler)
                {
                    var enemy = unit as IActorTraveler;

                    if (enemy.travelingBehaviour == null || enemy.travelingBehaviour.TargetNode.Zone != zone)
                        continue;
                    count++;
                }
                else if (unit is IActorPlaceable)
                {
                    var enemy = unit as IActorPlaceable;
                    
                    if (enemy.placingBehaviour == null || enemy.placingBehaviour.TargetNode.Zone != zone)
                        continue;
                    count++;
                }
            }
            return count;
        }

        public bool IsPlayerOnFrontline(int frontlineIndex)
        {
            // Uses the protagonist's current node, while GetPlayerNode uses the target node.
            if (GetProtagonist().travelingBehaviour.CurrentNode.Frontline == frontlineIndex)
            {
                return true;
            }

            return false;
        }

        public PlayerNode GetPlayerNode()
        {
            return GetProtagonist().travelingBehaviour.TargetNode as PlayerNode;
        }

        public List<UnitNode> GetFrontlineNodes(int frontlineIndex, int zone)
        {
            List<UnitNode> nodes = null;

            // An unknown frontline is logged and treated as empty.
            _frontlines.TryGetValue(frontlineIndex, out nodes);
            if(nodes == null)
            {
                Debug.Log("No nodes on frontline: " + frontlineIndex);
                nodes = new List<UnitNode>();
            }
            // FindAll returns a new list, so callers cannot alter the stored index.
            nodes = nodes.FindAll(node => node.Zone == zone);

            return nodes;
        }

        public List<UnitNode> GetZoneNodes(int zone)
        {
            List<UnitNode> nodes = new List<UnitNode>();
            
            foreach (KeyValuePair<int, List<UnitNode>> pair in _frontlines)
            {
                nodes.AddRange(pair.Value);
            }

            // Gathers nodes from every frontline into a new list, then keeps only the requested
            // zone.
            nodes.RemoveAll((UnitNode node) => { return (node.Zone != zone); });
            if (nodes == null)
            {
                Debug.Log("No nodes on zone: " + zone);
            }

            return nodes;
        }


        public bool CanShootAtPlayer(UnitNode enemyNode)
        {
            var playerNode = GetProtagonist().travelingBehaviour.CurrentNode as PlayerNode;
            // The player's current node must allow fire from the enemy's zone, and both nodes must
            // belong to the same parent room.
            if (playerNode.CanShootFrom(enemyNode.Zone) && enemyNode.ParentRoom == playerNode.ParentRoom)
            {
                return true;
            }

            return false;
        }

        private List<EnemyFiringNode> TryGetFiringNodesOnFrontline(int frontline, int zone)
        {
            RoomNodes nodes = _room.Nodes;
            // Covered firing nodes are tried first; any free firing node is the fallback, and null
            // means none.
            var result = nodes.GetFreeCoveredFirinigNodesGroup(frontline, zone);
            if(result == null)
            {
                result = nodes.GetFreeFiringNodes(frontline, zone);
            }

            return result;
        }

        /// <summary>
        /// Returns firstAvailableFrontline when the player is in this room, otherwise 0.
        /// </summary>
        private int GetDesiredFront(int firstAvailableFrontline, UnitNode unitNode, bool inSameRoom, int unitsCount)
        {
            int desiredFrontline;
            if (inSameRoom)
            {
                desiredFrontline = firstAvailableFrontline;
            }
            else
            {
                desiredFrontline = 0;
            }

            return desiredFrontline;
        }

        /// <summary>
        /// Always tries startingFront once, then steps by increment while nothing is found and
        /// front stays within firstFront and LastFrontline. Example: start 2, firstFront 2,
        /// LastFrontline 4, step +1 tries 2, 3, 4.
        /// </summary>
        private List<EnemyFiringNode> FindFiringFrontline(int startingFront, int zone, int increment, int firstFront)
        {
            int front = startingFront;
            List<EnemyFiringNode> result;
            do
            {
                result = TryGetFiringNodesOnFrontline(front, zone);
                if(result == null)
                {
                    front += increment;
                }
            } while (result == null && front <= _room.FrontlineController.LastFrontline && front >= firstFront);
            return result;
        }

        private List<EnemyFiringNode> FindFreeFiringNodes(UnitNode currentNode)
        {
            // The player's room is taken from the parent room of the player's target node.
            bool inSameRoom = (_room == _room.FrontlineController.GetPlayerNode().ParentRoom.GetComponent<Room>());

            int firstFrontline;
            if(inSameRoom)
            {
                // Example: player on frontline 2 with _enemiesfrontInc 1 gives 3.
                firstFrontline = _room.FrontlineController.GetPlayerNode().Frontline + _enemiesfrontInc;
            }
            else
            {
                firstFrontline = 0;
            }

            int startFrontline = GetDesiredFront(firstFrontline, currentNode, inSameRoom, _room.UnitController.Units.Count);

            int zone = currentNode.Zone;

            // Because startFrontline equals firstFrontline, the downward pass tries only the start
            // frontline, and the upward pass then covers the frontlines above it.
            var result = FindFiringFrontline(startFrontline, zone, -1, firstFrontline);
            if (result == null)
                result = FindFiringFrontline(startFrontline, zone, 1, firstFrontline);


            return result;
        }

        private EnemyFiringNode FindClosestFiringNode(List<EnemyFiringNode> nodesList, UnitNode currentNode)
        {
            float minDist = 0;
            EnemyFiringNode resultNode = null;
            foreach(var node in nodesList)
            {
                // Squared distance orders nodes the same as distance without a square root; the
                // first node seeds the minimum, and ties keep the earlier node.
                float dist = (node.transform.position - currentNode.transform.position).sqrMagnitude;
                if(resultNode == null || dist < minDist)
                {
                    resultNode = node;
                    minDist = dist;
                }
                
            }
            return resultNode;
        }

        public EnemyFiringNode GetRandomFreeFiringNode(UnitNode currentNode)
        {
            // Returns the closest free firing node found by the frontline search, or null when
            // there is none.
            var nodesList = FindFreeFiringNodes(currentNode);

            if (nodesList != null)
            {
                return FindClosestFiringNode(nodesList, currentNode);
            }

            return null;
        }

        #region MonoBehaviour
        /// <summary>
        /// Built once from Room.Nodes; nodes added later are not indexed.
        /// </summary>
        void Start()
        {
            _room = this.gameObject.GetComponent<Room>(); 
            
            foreach (var node in _room.Nodes.GetAllNodes())
            {
                if (!_frontlines.ContainsKey(node.Frontline))
                {
                    _frontlines.Add(node.Frontline, new List<UnitNode>());
                }

                _frontlines[node.Frontline].Add(node);

                // LastFrontline starts at 0, so it never drops below 0 even if every index is
                // negative.
                if (LastFrontline < node.Frontline)
                    LastFrontline = node.Frontline;
            }
        }

        private PlayerUnit GetProtagonist()
        {
            if (_protagonist == null)
            {
                var playerController = GameplayController.PlayerController;
                Assertion.Check(playerController != null, "Cannot find PlayerController on scene");
                // Cached after the first lookup; the assertion reports a missing PlayerController.
                _protagonist = playerController.Protagonist;
            }
            return _protagonist;
        }

        void OnDestroy()
        {
            _room = null;
            _frontlines = null;
        }

        void Update()
        {
            // Counts down each frame while positive; from then on the frontline offset is cleared
            // every frame.
            if(_waveSpawnTimer > 0)
            {
                _waveSpawnTimer -= Time.deltaTime;
            } else
            {
                _enemiesfrontInc = 0;

            }
        }

        #endregion
    }
}
