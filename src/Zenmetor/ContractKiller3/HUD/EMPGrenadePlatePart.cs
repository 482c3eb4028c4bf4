/*
 * Action-button plate part for the EMP grenade; all behavior is inherited.
 */
namespace Zenmetor.ContractKiller3.HUD
{
    public class EMPGrenadePlatePart : ActionButtonPlatePart
    {
    }
}
