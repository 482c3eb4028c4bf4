/*
 * Data record for a unit set: a localization id, a description id and an integer power.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BaseUnitSetRef : EntityRef, ILocRef, IPowerRef, IUpgradableRef
    {
        public string lid_description;


        public int power { get; set; }

        public string lid
        {
            get;
            set;
        }
    }
}
