/*
 * Empty substate: its constructor, Activate and Deactivate do nothing beyond handing the
 * controllable to BaseSubstate.
 */
namespace Zenmetor.ContractKiller3.StateMachine.States
{
public class _TemplateSubstate : BaseSubstate, IStateImplementation
{
    #region Constructors

    public _TemplateSubstate(IAIControllable me)
        : base(me)
	{
	}

	#endregion

    #region IStateImplementation

	public void Activate()
	{
	}

	public void Deactivate()
	{
	}

	#endregion
}

}
