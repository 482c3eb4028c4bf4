/*
 * Direction of a view transition; Forward is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3
{
    public enum TransitionDirection
    {
        Forward,
        Backward
    }
}
