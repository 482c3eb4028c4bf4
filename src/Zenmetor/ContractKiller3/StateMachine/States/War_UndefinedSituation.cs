/*
 * Fallback behaviour for a situation the AI does not handle. It logs an error and then switches
 * the unit between a standing open-space shooting pose and a standing idle pose, in a loop that
 * runs until Deactivate stops the runner's coroutines. Each pose is held for 2 to 5 s after the
 * model reports it is ready.
 */
using System.Collections;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class War_UndefinedSituation : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_UndefinedSituation(IAIControllable me)
        : base(me)
	{
	}

	#endregion

    #region IStateImplementation

	public void Activate()
    {
		me.runner.StartCoroutine(ProcessingCoroutine());
        Logger.Error("AI unit has encountered undefined situation");
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
	}

	#endregion

    #region Private routines

    private IEnumerator ProcessingCoroutine()
    {
        while (true)
        {
            IHumanoidShootingModel shootingModel = null;
            IHumanoidIdleModel idleModel = null;

            me.model.ToShooting(ShootingPoses.OpenSpaceStanding, me.protagonistTargeter, readyModel => { shootingModel = readyModel; });
            // Readiness is polled every 0.5 s, so the hold can start up to half a second after the
            // model is ready.
            while (null == shootingModel)
            {
                yield return new WaitForSeconds(0.5f);
            }
		    // The float Random.Range is inclusive, so each pose is held for 2 to 5 seconds.
		    yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));

            me.model.ToIdle(IdlePoses.Standing, m => idleModel = m);
            while (null == idleModel)
            {
                yield return new WaitForSeconds(0.5f);
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
        }
    }

    #endregion

}

}
