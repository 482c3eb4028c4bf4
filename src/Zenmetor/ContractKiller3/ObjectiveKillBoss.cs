/*
 * Completes a kill-boss objective on the last of a set number of boss kills. The mission parameter
 * gives the number of bosses, with a default of 1, and each earlier boss death lowers the
 * remaining count. With 3, the first two boss deaths are ordinary, and only the third, at count 1,
 * is the objective kill that records BossKilled. Bosses get a target mark on their plate when they
 * are born.
 */
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.HUD;
namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBoss : Objective
    {
        int _targetsCount;

        public override void Init(Model.MissionRef missionRef)
        {          
            _targetsCount = string.IsNullOrEmpty(missionRef.objective_parameter) ? 1 : int.Parse(missionRef.objective_parameter);
        }

        protected override void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            SetObjectiveResult(ObjectiveResult.BossKilled);
        }

        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);

            if (unit.IsBoss)
            {
                _targetsCount--;
            }
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return unit.IsBoss && _targetsCount == 1;
        }
        
        public override void OnUnitBorn(Unit unit, bool isWarState)
        {
           if(unit.IsBoss)
           {
              //show target at unit plate
              GameMessenger.Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Target, false,unit);
           }

        }
    }
}
