/*
 * Action-button plate part for the frag grenade; all behavior is inherited.
 */
namespace Zenmetor.ContractKiller3.HUD
{
    public class FragGrenadePlatePart : ActionButtonPlatePart
    {
    }
}
