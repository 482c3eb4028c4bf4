/*
 * Data record for a base: tier, localization id, two icon paths and the two steal_from_ values,
 * all as read-write properties.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BaseInfoRef : EntityRef, ITierRef
    {
        public float tier { get; set; }
        public string lid { get; set; }
        public string iconPath { get; set; }
        public string upgradeIconPath { get; set; }
        public float steal_from_supply { get; set; }
        public float steal_from_vault { get; set; }
    }
}
