/*
 * Declares a source of the tutorial HUD, exposed as a read-only property.
 */
namespace Zenmetor.ContractKiller3
{
    public interface ITutorialHUDProvider
    {
        TutorialHUD hud { get; }
    }
}
