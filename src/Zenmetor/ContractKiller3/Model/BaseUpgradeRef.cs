/*
 * Base upgrade entry that resolves its parameter_id to a Type. It also checks that its target unit
 * set exists and, for tier upgrades, that the resulting tier entry exists.
 */
namespace Zenmetor.ContractKiller3.Model {
  public class BaseUpgradeRef : UpgradeRef {
    public Type parameter_type;

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);

      var unitSetRef = reference.Get<BaseUnitSetRef>(upgradable_item_id);
      Assertion.Check(unitSetRef != null, "Wrong upgradable_item_id in upgrade {0}!", id);

      parameter_type = typeFromString(parameter_id);

      if (parameter_type == Type.tier) {
        // The target tier is the truncated parameter_value plus this upgrade's tier, e.g. value 1
        // at tier 2 needs a BaseInfoRef with tier 3.
        var baseInfo  = reference.GetAll<BaseInfoRef>().Find(p => (int)p.tier == (int)parameter_value + tier);
        Assertion.Check(baseInfo != null, "Can't find BaseInfoRef for tier " + ((int)parameter_value + tier));
      }
    }

    public enum Type {
      player_health, ai_level, sentry_gun_level, tier, economy, tc_generation_per_hour, steal_cap, supply_cap, vault_cap
    }

    public static string idFromType(Type type) {
      return "base_parameter_" + type;
    }

    public static Type typeFromString(string str) {
      // Strips the prefix that idFromType adds, so "base_parameter_tier" gives Type.tier;
      // Enum.Parse is case-sensitive here and throws on unknown names.
      return (Type)System.Enum.Parse(typeof(Type), str.Replace("base_parameter_", string.Empty));
    }
  }
}
