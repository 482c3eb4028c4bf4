/*
 * Wakes the sentry gun placed on a configured spawn node. It searches only the units of the
 * protagonist's current room and matches on the gun's placing-behaviour node; an assertion reports
 * when none is found.
 */
using System;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS
{
    public class Action_AlertSentryGun : Action
    {
        public EnemySpawnNode Node;

        /// <summary>
        /// Returns the first matching gun in unit-list order, or null when none matches.
        /// </summary>
        private static SentryGun GetSentryGunOnNode(EnemySpawnNode node)
        {
            var room = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom;
            var sentries = room.UnitController.Units.FindAll(unit => unit is SentryGun)
                .ConvertAll(unit => unit as SentryGun);

            foreach (var sentry in sentries) {
                if (sentry.placingBehaviour.CurrentNode == node) return sentry;
            }

            return null;
        }

        public override void Perform()
        {
            var sentryGun = GetSentryGunOnNode(Node);
            Assertion.Check(sentryGun != null, "Cannot find SentryGun placed on node {0}", Node.name);
            sentryGun.WakeUp();
        }
    }
}
