/*
 * Requires bosses to die by headshot. A boss kill completes the objective only if the base rule
 * accepts it and the hit was a headshot. Any other boss death that is not a headshot fails the
 * mission with WrongWayKilled.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBossWithHeadshot : ObjectiveKillBoss
    {
        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);

            if (unit.IsBoss && !IsHeadshot(hitable, weapon))
            {
                ResetFinalSequence();
                PlayerFailSequence sequence = this.GetFinalSequence<PlayerFailSequence>();
                sequence.SetFailReason(false);
                AddFinalSequence(sequence);
                SetObjectiveResult(ObjectiveResult.WrongWayKilled);
            }
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return base.IsObjectiveKill(unit, weapon, hitable) && IsHeadshot(hitable, weapon);
        }

        /// <summary>
        /// A headshot needs a player weapon, and the hit part must be the head part of the target's
        /// AI destructible.
        /// </summary>
        private bool IsHeadshot(Hitable hitable, IWeapon weapon)
        {
            return weapon is PlayerWeapon && (hitable.destructible as AIDestructible).HeadHitable == hitable;
        }
    }
}
