/*
 * Shield entry that inherits its duration from WatchdogRef and adds no members.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ShieldRef : WatchdogRef, IAlwaysAddableRef
    {
    }
}
