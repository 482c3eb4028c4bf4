/*
 * Reference data entry holding an armor's damage reduction and durability values.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ArmorRef : EntityRef, IAlwaysAddableRef
    {
        public float damage_reduction;
        public int durability;
    }
}
