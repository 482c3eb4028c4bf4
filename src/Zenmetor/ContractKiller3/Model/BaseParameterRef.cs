/*
 * Reference entry whose only own member is the lid localization id.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BaseParameterRef : EntityRef, ILocRef
    {
        public string lid { get; set; }
    }
}
