/*
 * Shared base for upgrade entries. Each entry targets an item by upgradable_item_id, changes
 * parameter_id by parameter_value, and may carry extra parameter changes read from convertedList.
 * Caching requires an UpgradeRequirementsRef for the same item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model {
  public abstract class UpgradeRef : TreeNodeRef, ILevelRef, IPowerRef {
    public string upgradable_item_id;
    public string parameter_id;
    public float parameter_value;
    public int tier;
    public string convertedList;
    public List<AdditionalUpgradeParameter> upgradeParameters = new List<AdditionalUpgradeParameter>();

    public int power { get; set; }
    public int level { get; set; }

    public override void CacheReference(IReference reference) {
      base.CacheReference(reference);
      // Rebuilt from convertedList on every cache; an empty list gives no extra parameters.
      upgradeParameters = RefUtils.ReadAll<AdditionalUpgradeParameter>(convertedList);
      var unitSetRef = reference.GetAll<UpgradeRequirementsRef>().Find(r => r.upgradable_item_id == upgradable_item_id);
      Assertion.Check(unitSetRef != null, "Can't find upgrade requirements for {0}!", upgradable_item_id);
    }

    /// <summary>
    /// Folds another upgrade's effect into this one's parameter_value in place. Main and extra
    /// values count only when their id equals this parameter_id, e.g. 10 plus 5 main and 2 extra
    /// gives 17.
    /// </summary>
    public void Add(UpgradeRef upgradeRef) {
      if (upgradeRef.parameter_id == parameter_id) {
        parameter_value += upgradeRef.parameter_value;
      }

      foreach (var ap in upgradeRef.upgradeParameters) {
        if (ap.a_parameter_id == parameter_id) {
          parameter_value += ap.a_parameter_value;
        }
      }
    }

    public static List<UpgradeRef> GetAll(IReference reference, string itemId) {
      // Exact, case-sensitive match on upgradable_item_id, across every UpgradeRef subtype.
      var upgradeRefs = reference.GetAll<UpgradeRef>().FindAll(r => r.upgradable_item_id.Equals(itemId));
      return upgradeRefs;
    }

    public class AdditionalUpgradeParameter //Used in ConvertedList!
    {
      public string a_parameter_id;
      public float a_parameter_value;
    }
  }
}
