/*
 * Declares a tutorial element that can be activated and deactivated.
 */
namespace Zenmetor.ContractKiller3
{
    public interface ITutorialEntity
    {
        void Activate();
        void Deactivate();
    }
}
