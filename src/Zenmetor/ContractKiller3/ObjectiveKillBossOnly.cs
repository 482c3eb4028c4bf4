/*
 * Adds a failure rule to the kill-boss objective: after the usual handling, killing any unit that
 * is not a boss clears the final sequences, queues the failure sequence and records
 * WrongTargetKilled.
 */
namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBossOnly : ObjectiveKillBoss
    {
        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);

            if (!unit.IsBoss)
            {
                ResetFinalSequence();
                PlayerFailSequence sequence = this.GetFinalSequence<PlayerFailSequence>();
                sequence.SetFailReason(false);
                AddFinalSequence(sequence);
                SetObjectiveResult(ObjectiveResult.WrongTargetKilled);
            }
        }
    }
}
