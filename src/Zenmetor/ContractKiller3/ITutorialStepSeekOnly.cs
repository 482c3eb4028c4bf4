/*
 * Empty marker interface with no members to implement.
 */
namespace Zenmetor.ContractKiller3
{
    public interface ITutorialStepSeekOnly
    {
    }
}
