/*
 * Holds counts parsed from upgrade_counts for one upgradable item, and checks at cache time that
 * the item's upgrade levels line up with those counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model {
  public abstract class UpgradeRequirementsRef : EntityRef {
    public string upgradable_item_id;

    public string upgrade_counts;
    public int upgrade_tier;

    private readonly List<int> _upgradeCounts = new List<int>();

    public List<int> UpgradeCounts {
      get { return _upgradeCounts; }
    }

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);

      if (!string.IsNullOrEmpty(upgrade_counts)) {
        SplitCounts(reference);
      }

      // With counts "3,5" (two entries), every upgrade must have level 2 or lower, and levels 0, 1
      // and 2 must each exist; with no counts, only level 0 is allowed and it is required.
      var upgrades = reference.GetAll<UpgradeRef>().FindAll(u => u.upgradable_item_id == upgradable_item_id);
      foreach (var upgradeRef in upgrades) {
        Assertion.Check(upgradeRef.level - 1 < UpgradeCounts.Count, "Can't find level {0} upgrades requirements for {1}!", upgradeRef.level, upgradable_item_id);
      }
      for (int i = 0; i <= UpgradeCounts.Count; i++) {
        var upgradeRef = upgrades.Find(u => u.level == i);
        Assertion.Check(upgradeRef != null, "Can't find upgrade with level {0} for {1}!", i, upgradable_item_id);
      }
    }

    private void SplitCounts(IReference reference) {
      // int.Parse accepts surrounding spaces, so "3, 5" works; an empty entry throws.
      var splittedString = upgrade_counts.Split(',');
      foreach (var item in splittedString) {
        _upgradeCounts.Add(int.Parse(item));
      }
    }
  }
}
