/*
 * Static helpers over the reference data. Lookups by type and level scan GetAll results, and
 * string settings come from CommonRef entries through GetOverrideOrDefault before being converted
 * to numbers, booleans or lists. ReadAll turns "name-value" converted lists into objects by
 * reflection. The base helpers derive tier, parameter values and room set group from the list of
 * owned base upgrade ids. The appearance helpers pick prefabs with UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.Model {
  public static class RefUtils {
    public const string DEFEAT_SHIELD_ID_PARAM_NAME = "shield_defeat";

    /// <summary>
    /// Returns the highest level among refs whose type matches exactly, or 0 when none match or
    /// every level is 0 or below.
    /// </summary>
    public static int GetMaxLevel<T>(IReference reference, string type) where T : EntityRef, ITypeRef, ILevelRef {
      var refs = reference.GetAll<T>().FindAll(r => r.type.Equals(type));
      var maxLevel = 0;
      foreach (var entityRef in refs) {
        if (entityRef.level > maxLevel) maxLevel = entityRef.level;
      }
      return maxLevel;
    }

    public static IEnumerable<string> GetUniqueTypes<T>(IReference reference) where T : EntityRef, ITypeRef {
      var unitsRefs = reference.GetAll<T>();
      // The HashSet drops duplicate types; its enumeration order is not guaranteed.
      var uniqueTypes = new HashSet<string>(unitsRefs.ConvertAll(unitRef => unitRef.type));
      return uniqueTypes;
    }

    /// <summary>
    /// Returns the first match in GetAll order, or null when none matches; the type comparison is
    /// case-sensitive.
    /// </summary>
    public static T Get<T>(IReference reference, string type, int level) where T : EntityRef, ITypeRef, ILevelRef {
      return reference.GetAll<T>().Find(unitRef => unitRef.type.Equals(type) && unitRef.level == level);
    }

    public static T Get<T>(IReference reference, string type) where T : EntityRef, ITypeRef {
      return reference.GetAll<T>().Find(unitRef => unitRef.type.Equals(type));
    }

    /// <summary>
    /// The CommonRef value is passed as the fallback, and an override stored for this id under
    /// "value" takes its place.
    /// </summary>
    public static string GetString(IReference reference, string id) {
      var commonRef = reference.Get<CommonRef>(id);
      return reference.GetOverrideOrDefault(id, "value", commonRef.value);
    }

    public static string GetStringOrDefault(IReference reference, string id, string defaultValue) {
      var commonRef = reference.Find<CommonRef>(id);
      // A null result from Find falls back to defaultValue, which GetOverrideOrDefault can still
      // replace.
      var defaultOrStored = commonRef != null ? commonRef.value : defaultValue;
      return reference.GetOverrideOrDefault(id, "value", defaultOrStored);
    }

    public static float GetFloat(IReference reference, string id) {
      // Uses the invariant culture, so "1.5" parses and "1,5" does not.
      return float.Parse(GetString(reference, id), CultureInfo.InvariantCulture);
    }

    public static int GetInt(IReference reference, string id) {
      var str = GetString(reference, id);
      // An empty string counts as 0; otherwise int.Parse throws on text that is not an integer.
      return str.Length > 0 ? int.Parse(str) : 0;
    }

    public static int GetIntOrDefault(IReference reference, string id, int defaultValue) {
      // Passing null as the fallback separates a missing value (returns defaultValue) from an
      // empty one (returns 0).
      var str = GetStringOrDefault(reference, id, null);
      return str == null ? defaultValue : (str.Length > 0 ? int.Parse(str) : 0);
    }

    public static bool GetBool(IReference reference, string id) {
      // bool.Parse ignores case and surrounding whitespace, so "True" and " false " both work; any
      // other text throws.
      return bool.Parse(GetString(reference, id));
    }

    public static List<string> GetListOfString(IReference reference, string id) {
      var listOfString = GetString(reference, id);
      // Splits on ';' and keeps empty entries, so "a;;b" gives three entries and "" gives one
      // empty entry.
      return listOfString.Split(';').ToList();
    }

    public static List<float> GetListOfFloat(IReference reference, string id) {
      // Commas become dots first, so "1,5;2" gives [1.5, 2]; an empty entry throws.
      return GetListOfString(reference, id).ConvertAll(s => float.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture));
    }

    public static ShieldRef GetDefeatShield(IReference reference) {
      return reference.Get<ShieldRef>(GetString(reference, DEFEAT_SHIELD_ID_PARAM_NAME));
    }

    /// <summary>
    /// Extension for comma lists typed by hand: one space on either side of a comma is dropped, so
    /// "1, 2 ,3" gives ["1","2","3"]; null or empty gives an empty array.
    /// </summary>
    public static string[] HumanListToArray(this string text) {
      return string.IsNullOrEmpty(text)
          ? new string[0]
          : text.Trim().Replace(", ", ",").Replace(" ,", ",").Split(new[] {','});
    }

    //-----------------------------------------------------------------------------------
    //--CONVERTED LIST---------------------------------------------------------------------
    //-----------------------------------------------------------------------------------

    private static T LoadObject<T>(Pair[] pairs, ref int pointer) where T : new() {
      // Consumes one pair per public instance field, starting at pointer, and leaves pointer on
      // the first pair of the next object; each pair's name must equal the field being filled.
      var obj = new T();
      var infos = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
      foreach (var info in infos) {
        Assertion.Check(pairs[pointer].Name == info.Name,
            "Founded {0} while looking for field name {1}",
            pairs[pointer].Name, info.Name);
        // Looks for a static Parse(string), as on int, float and bool. Enums are handled first and
        // parsed ignoring case, and string fields, which have no Parse, get the raw text.
        var method = info.FieldType.GetMethod("Parse", new[] { typeof(string) });
        if (info.FieldType.IsEnum) {
          info.SetValue(obj, Enum.Parse(info.FieldType, pairs[pointer].Value, true));
        } else if (method != null) {
          var value = method.Invoke(null, new[] { pairs[pointer].Value });
          info.SetValue(obj, value);
        } else {
          info.SetValue(obj, pairs[pointer].Value);
        }
        pointer++;
      }
      return obj;
    }

    public static List<T> ReadAll<T>(string convertedList) where T : new() {
      var result = new List<T>();
      if (string.IsNullOrEmpty(convertedList))
        return result;
      // Empty segments are dropped, so a trailing comma does no harm;
      // "a_parameter_id-base_parameter_tier,a_parameter_value-1," reads as one
      // AdditionalUpgradeParameter.
      var pairs = convertedList.Split(',').Where(s=>s.Length>0).Select(s => new Pair(s)).ToArray();
      var p = 0;
      // Objects are read back to back, each taking the next block of pairs, until all pairs are
      // used.
      while (p < pairs.Length)
        result.Add(LoadObject<T>(pairs, ref p));
      return result;
    }

    //-----------------------------------------------------------------------------------
    //--BASE PER TIER-----------------------------------------------------------------------
    //-----------------------------------------------------------------------------------

    public static string GetRandomBaseRoomSetId(IReference reference, List<string> baseUpgrades) {
      // Picks uniformly among the room sets of the current group; Random.Range with ints excludes
      // the upper bound, so indices run from 0 to Count-1.
      var currentGroupId = GetCurrentBaseRoomSetGroupId(reference, baseUpgrades);
      var avaliableRoomSetIds = reference.GetAll<BaseRoomSetRef>().FindAll(r => r.group_id.Equals(currentGroupId));
      Assertion.Check(avaliableRoomSetIds.Count > 0, "Cannot find BaseRoomSetRefs for group = {0}", currentGroupId);
      var randomIndex = Random.Range(0, avaliableRoomSetIds.Count);
      return avaliableRoomSetIds[randomIndex].id;
    }

    public static string GetCurrentBaseRoomSetGroupId(IReference reference, List<string> baseUpgrades) {
      string bestGroupId = null;
      var bestGroupLevel = int.MinValue;
      // Keeps the highest-level group whose required upgrades are all owned. A group with no
      // requirements always qualifies, and on equal levels the first one found stays because the
      // comparison is strict.
      foreach (var baseRoomSetGroupRef in reference.GetAll<BaseRoomSetGroupRef>())
        if (ListContainsSubList(baseUpgrades, baseRoomSetGroupRef.GetRequiredUpgrades()))
          if (baseRoomSetGroupRef.level > bestGroupLevel) {
            bestGroupLevel = baseRoomSetGroupRef.level;
            bestGroupId = baseRoomSetGroupRef.id;
          }
      Assertion.Check(
          bestGroupId != null,
          "Cannot find BaseRoomSetGroupRef for passed list of upgrades: {0}",
          string.Join(", ", baseUpgrades.ToArray()));
      return bestGroupId;
    }

    public static float GetInitBaseParameter(
        IReference reference, BaseUpgradeRef.Type parameter_type, int tier, List<string> baseUpgrades) {
      // idFromType gives the parameter_id that BaseInitialParameterRef entries use, e.g.
      // "base_parameter_player_health".
      var parameterId = BaseUpgradeRef.idFromType(parameter_type);

      // Adds every owned upgrade's matching main and additional values to the tier's starting
      // value, e.g. start 100 with one owned upgrade of +20 main and +5 additional gives 125.
      var val = GetInitialValue(reference, tier, parameterId);
      var baseUpgradeRefs = reference.GetAll<BaseUpgradeRef>();
      foreach (var baseUpgradeRef in baseUpgradeRefs) {
        if (!baseUpgrades.Contains(baseUpgradeRef.id)) continue;
        if (baseUpgradeRef.parameter_type == parameter_type) {
          val += baseUpgradeRef.parameter_value;
        }
        foreach (var addUpgrade in baseUpgradeRef.upgradeParameters) {
          // Every additional parameter id must name a Type, or typeFromString throws even for
          // parameters unrelated to the one requested.
          if (BaseUpgradeRef.typeFromString(addUpgrade.a_parameter_id) != parameter_type) continue;
          val += addUpgrade.a_parameter_value;
        }
      }
      return val;
    }

    public static int GetInitBaseTier(IReference reference, List<string> baseUpgrades) {
      // Tier starts at 1, and each owned tier upgrade adds its value truncated to int, e.g. two
      // owned upgrades of value 1 give tier 3.
      var tier = 1;
      var baseUpgradeRefs = reference.GetAll<BaseUpgradeRef>();
      foreach (var baseUpgradeRef in baseUpgradeRefs) {
        if (!baseUpgrades.Contains(baseUpgradeRef.id)) continue;
        if (baseUpgradeRef.parameter_type == BaseUpgradeRef.Type.tier) {
          tier += (int)baseUpgradeRef.parameter_value;
        }
        foreach (var addUpgrade in baseUpgradeRef.upgradeParameters) {
          if (BaseUpgradeRef.typeFromString(addUpgrade.a_parameter_id) != BaseUpgradeRef.Type.tier) continue;
          tier += (int)addUpgrade.a_parameter_value;
        }
      }
      return tier;
    }

    public static string GetSentryGunPrefabForSetting(string enemy_tag, string navmesh_id, IReference iReference) {
      // Takes the first appearance matching both navmesh_id and enemy_appearance_tag exactly;
      // GetDronePrefabForSetting does the same over DroneAppearanceRef.
      var gunAppearance = iReference.GetAll<SentryGunAppearanceRef>().Find(
          app => app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
      Assertion.Check(gunAppearance != null, "No AppearanceRef for sentry gun: " + enemy_tag + " and setting: " + navmesh_id);
      return gunAppearance.prefab_id;
    }

    public static string GetDronePrefabForSetting(string enemy_tag, string navmesh_id, IReference iReference){
      var droneAppearance = iReference.GetAll<DroneAppearanceRef>().Find(
          app => app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
      Assertion.Check(droneAppearance != null, "No AppearanceRef for sentry gun: " + enemy_tag + " and setting: " + navmesh_id);
      return droneAppearance.prefab_id;
    }

    public static Bodyparts GetBodypartsForSetting(string enemy_tag, string navmesh_id, IReference iReference) {
      // A part whose set id is empty stays an empty string; otherwise a random prefab is drawn
      // from its set, so repeated calls can give different results.
      var toReturn = new Bodyparts();
      var member = iReference.GetAll<EnemyAppearanceRef>().Find(
        app => app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
      Assertion.Check(member != null, "No AppearanceRef for enemy: " + enemy_tag + " and setting: " + navmesh_id);

      toReturn.Body = string.IsNullOrEmpty(member.bodies_set_id)
          ? string.Empty
          : GetRandomPartPrefab(member.bodies_set_id, iReference);

      toReturn.Legs = string.IsNullOrEmpty(member.legs_set_id)
          ? string.Empty
          : GetRandomPartPrefab(member.legs_set_id, iReference);

      toReturn.Head = string.IsNullOrEmpty(member.heads_set_id)
          ? string.Empty
          : GetRandomPartPrefab(member.heads_set_id, iReference);

      return toReturn;
    }

    static string GetRandomPartPrefab(string bodypart_id, IReference iReference) {
      var setRef = iReference.Get<BodyPartsSetRef>(bodypart_id);
      // Uniform pick over parts_prefabs, with the upper bound excluded.
      return setRef.parts_prefabs[Random.Range(0, setRef.parts_prefabs.Count)];
    }

    private static float GetInitialValue(IReference reference, int tier, string parameterId) {
      // Uses the first BaseInitialParameterRef with this id and gives 0 when none exists;
      // GetValueForTier clamps the tier.
      var parameter = reference.GetAll<BaseInitialParameterRef>().FirstOrDefault(p => p.parameter_id == parameterId);
      float val = 0;
      if (parameter != null)
        val += parameter.GetValueForTier(tier);
      return val;
    }

    private static bool ListContainsSubList(IEnumerable<string> list, IEnumerable<string> subList) {
      // True when every element of subList is in list; an empty subList is always contained.
      return !subList.Except(list).Any();
    }

    /// <summary>
    /// Splits "name-value" on '-', and only the text between the first and second '-' becomes the
    /// value, so "weight-0.5" gives name weight and value 0.5.
    /// </summary>
    class Pair {
      public string Name;
      public string Value;
      public Pair(string fromString) {
        var words = fromString.Split('-');
        Name = words[0];
        Value = words[1];
      }
    }
  }
}
