/*
 * One-time offer tied to a mission and a store item, carrying gun-ownership lists, mission results
 * and a monetization setting. Each Get_ method asks GetOverrideOrDefault for the field's name,
 * with the loaded value as fallback, so overrides change what Refresh sees. Refresh looks up the
 * referenced ids and derives MissionResultTypes and HasMonetized, which stay unset until it runs.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model {
  public class OneTimeOfferRef : EntityRef, ILocRef, IOverridableRef {
    public string mission_id;
    public string store_item_id;
    public string has_monetized;
    public List<string> owns_guns_some;
    public List<string> owns_guns_all;
    public List<string> not_owns_guns_some;
    public List<string> not_owns_guns_all;
    public List<string> mission_results;

    public string Get_mission_id() {
      return GetOverrideOrDefault("mission_id", mission_id);
    }

    public string Get_store_item_id() {
      return GetOverrideOrDefault("store_item_id", store_item_id);
    }

    public string Get_has_monetized() {
      return GetOverrideOrDefault("has_monetized", has_monetized);
    }

    public string lid { get; set; }

    public string Get_lid() {
      return GetOverrideOrDefault("lid", lid);
    }

    public string lid_title { get; set; }

    public string Get_lid_title() {
      return GetOverrideOrDefault("lid_title", lid_title);
    }

    public List<string> Get_owns_guns_some() {
      return GetOverrideOrDefault("owns_guns_some", owns_guns_some);
    }

    public List<string> Get_owns_guns_all() {
      return GetOverrideOrDefault("owns_guns_all", owns_guns_all);
    }

    public List<string> Get_not_owns_guns_some() {
      return GetOverrideOrDefault("not_owns_guns_some", not_owns_guns_some);
    }

    public List<string> Get_not_owns_guns_all() {
      return GetOverrideOrDefault("not_owns_guns_all", not_owns_guns_all);
    }

    public List<string> Get_mission_results() {
      return GetOverrideOrDefault("mission_results", mission_results);
    }

    /// <summary>
    /// Set only by Refresh; holds Any alone when no results are configured.
    /// </summary>
    public List<MissionResultType> MissionResultTypes { get; private set; }
    public MonetizationType HasMonetized { get; private set; }

    /// <summary>
    /// Looks up the mission, the store item and every listed weapon id, then parses the result and
    /// monetization strings. The derived values are snapshots taken at this call.
    /// </summary>
    public void Refresh() {
      reference.Get<MissionRef>(Get_mission_id());
      reference.Get<StoreItemRef>(Get_store_item_id());
      CheckWeapons(Get_owns_guns_some());
      CheckWeapons(Get_owns_guns_all());
      CheckWeapons(Get_not_owns_guns_some());
      CheckWeapons(Get_not_owns_guns_all());

      MissionResultTypes = GetMissionResultTypes(Get_mission_results());
      HasMonetized = GetMonetizationType(Get_has_monetized());
    }

    /// <summary>
    /// A null list is skipped; each id is looked up as a PlayerWeaponRef.
    /// </summary>
    private void CheckWeapons(List<string> weaponsIds) {
      if (weaponsIds == null) return;
      foreach (var weaponsId in weaponsIds) {
        reference.Get<PlayerWeaponRef>(weaponsId);
      }
    }

    /// <summary>
    /// Names are parsed ignoring case, so "ANY" and "any" give the same member; a null or empty
    /// list becomes [Any], never an empty list.
    /// </summary>
    private List<MissionResultType> GetMissionResultTypes(List<string> reasons) {
      var types = new List<MissionResultType>();
      if (reasons != null) {
        foreach (var reason in reasons) {
          var type = (MissionResultType)System.Enum.Parse(typeof(MissionResultType), reason, true);
          types.Add(type);
        }
      }
      if (types.Count == 0) {
        types.Add(MissionResultType.Any);
      }
      return types;
    }

    /// <summary>
    /// Null or empty means Any; other text is parsed ignoring case and throws if it names no
    /// member.
    /// </summary>
    private MonetizationType GetMonetizationType(string hasMonetized) {
      if (string.IsNullOrEmpty(hasMonetized)) {
        return MonetizationType.Any;
      }
      return (MonetizationType)System.Enum.Parse(typeof(MonetizationType), hasMonetized, true);
    }
  }
}
