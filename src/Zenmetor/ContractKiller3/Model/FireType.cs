/*
 * Firing modes; single is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum FireType
    {
        single,
        Auto,
        burst,
        OnRepeat
    }
}
