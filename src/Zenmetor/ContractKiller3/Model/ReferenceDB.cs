/*
 * Constants naming the key and namespace value of the reference type table.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public static class ReferenceDB
    {
        public const string TYPE_TABLE_KEY = "refClass";
        public const string TYPE_TABLE_VALUE = "Zenmetor.ContractKiller3.Model";
    }
}
