/*
 * Stores one base parameter's starting value per tier, parsed once at cache time and read by tier.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model {
  public class BaseInitialParameterRef : EntityRef {
    public string values_per_tier;
    public string parameter_id;
    private List<float> _valuesPerTierList = new List<float>();

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);
      // Parsing uses the invariant culture, so decimals need dots: "10, 12.5" gives [10, 12.5].
      _valuesPerTierList = values_per_tier.HumanListToArray().Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToList();
    }

    /// <summary>
    /// Tier is 1-based and clamped: with three values, tier 0 reads index 0 and tier 7 reads index
    /// 2; an empty list yields 0.
    /// </summary>
    public float GetValueForTier(int tier) {
      return _valuesPerTierList.Count > 0
          ? _valuesPerTierList[Mathf.Clamp(tier - 1, 0, _valuesPerTierList.Count - 1)]
          : 0;
    }
  }
}
