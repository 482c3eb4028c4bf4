/*
 * Tracks what an AI has seen. Each UpdateVision call tests the player and every corpse in the room
 * against the vision cone. NewObjectDetected is raised the first time an object is inside the
 * cone. Seen objects stay in a set for the life of the instance, so leaving and re-entering the
 * cone does not raise the event again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    class AIVision
    {
        private VisionCone _visionCone;
        private RoomUnitController _roomUnitController;
        private HashSet<GameObject> _knownObjects = new HashSet<GameObject>();

        public event Action<GameObject> NewObjectDetected;

        public AIVision(VisionCone visionCone, RoomUnitController roomUnitController)
        {
            _visionCone = visionCone;
            _roomUnitController = roomUnitController;
        }

        public void UpdateVision()
        {
            // The player is tested only if it has a covering behaviour, is not in cover, and is
            // flagged as visible to enemies; a null covering behaviour means the player is never
            // seen.
            if ((GameplayController.PlayerController.Protagonist.coveringBehaviour != null
                 && !GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering())
                && GameplayController.PlayerController.isPlayerVisibleForEnemies)
            {
                ProcessObject(GameplayController.PlayerController.Protagonist.gameObject);
            }

            foreach (GameObject corpse in _roomUnitController.Corpses)
            {
                ProcessObject(corpse.gameObject);
            }
        }

        private void ProcessObject(GameObject obj)
        {
            // Unity's == treats a destroyed GameObject as null, so a destroyed corpse still in the
            // list throws here and ends the current pass.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Objects are remembered by reference, so a new object created in the same spot counts
            // as new.
            if (_knownObjects.Contains(obj))
            {
                return;
            }

            if (_visionCone.IsPointInCone(obj.transform.position))
            {
                _knownObjects.Add(obj);
                OnNewObjectDetected(obj);
            }
        }

        private void OnNewObjectDetected(GameObject obj)
        {
            if (NewObjectDetected != null)
            {
                NewObjectDetected(obj);
            }
        }
    }
}
