/*
 * Wakes the drone standing on a configured spawn node. It searches only the units of the room the
 * protagonist is currently in, and logs a warning and does nothing when no drone there has that
 * node.
 */
using System;
using Zenmetor.ContractKiller3.Drone;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
    public class Action_AlertDrone : Action
    {
        public EnemySpawnNode Node;

        /// <summary>
        /// Returns the first matching drone in unit-list order, or null when none matches.
        /// </summary>
        private static Drone GetDroneOnNode(EnemySpawnNode node)
        {
            var room = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom;
            var drones = room.UnitController.Units.FindAll(unit => unit is Drone)
                .ConvertAll(unit => unit as Drone);

            foreach (var drone in drones) {
                if (drone.CurrentNode == node) return drone;
            }

            return null;
        }

        public override void Perform()
        {
            var drone = GetDroneOnNode(Node);
            if (drone != null) {
                drone.WakeUp();
            } else {
                Debug.LogWarning("Cannot find Drone placed on node " + Node.name);
            }
        }
    }
}
