/*
 * Generic entry carrying one string value under its id.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class CommonRef : EntityRef
    {
        public string value;
    }
}
