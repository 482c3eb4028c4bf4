/*
 * Requirements entry for base upgrades that adds one check after the shared validation:
 * upgradable_item_id must resolve to a BaseUnitSetRef.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class BaseUpgradeRequirementsRef : UpgradeRequirementsRef {
    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);

      var unitSetRef = reference.Get<BaseUnitSetRef>(upgradable_item_id);
      Assertion.Check(unitSetRef != null, "Wrong upgradable_item_id in upgrade {0}!", id);
    }
  }
}
