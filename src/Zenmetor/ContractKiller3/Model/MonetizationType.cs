/*
 * Three-way monetization choice: Any, Yes or No, with Any as the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum MonetizationType
    {
        Any,
        Yes,
        No
    }
}
