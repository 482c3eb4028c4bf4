/*
 * Entry step of the war behaviour. Activate broadcasts MessageUnitWarStateActivated through
 * GameMessenger and then immediately triggers WarStateIntroFinished, without starting a coroutine
 * of its own.
 */
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
public class War_Intro : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_Intro(IAIControllable me)
        : base(me)
	{
	}

	#endregion

    #region IStateImplementation

	public void Activate()
    {
        GameMessenger.Get<MessageUnitWarStateActivated>().Send();
    	me.messaging.TriggerEvent(WarStateIntroFinished.Instance);
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
	}

	#endregion
}

}
