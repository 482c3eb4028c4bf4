/*
 * Weapon upgrade requirements: after the shared level checks, asserts that upgradable_item_id
 * names an existing WeaponRef.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class WeaponUpgradeRequirementsRef : UpgradeRequirementsRef {
    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);

      var weapon = reference.Get<WeaponRef>(upgradable_item_id);
      Assertion.Check(weapon != null, "Wrong upgradable_item_id in upgrade {0}!", id);
    }
  }
}
