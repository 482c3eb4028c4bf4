/*
 * Mission reference entries. RoomWaveSet describes one room of a mission: a room prefab id, a node
 * set, two weapons and two consumables. MissionRef holds a mission's data fields; its
 * CacheReference only does base work, and Refresh, which must run before the resolved fields are
 * used, builds room_wave_sets from convertedList, gathers one-time offers, resolves type,
 * location, chapter, set and curve references, and checks trial and reward rules. CompareTo orders
 * missions of one set by mission_number, and boss_minds turns boss_mind_ids into a list with a
 * default fallback.
 */
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    public class RoomWaveSet
    {
        public string      Room;//prefab
        public string      NodeSet;
        public WeaponType  Weapon1, Weapon2;
        public CountableItem.Type Consumable1, Consumable2;

        /// <summary>
        /// Only the weapons are set here; the consumables keep their field defaults.
        /// </summary>
        public RoomWaveSet()
        {
            Weapon1 = Weapon2 = default(WeaponType);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, then overwrites every field.
        /// </summary>
        public RoomWaveSet( string room, string nodeSet, WeaponType weapon1, WeaponType weapon2, CountableItem.Type consumable1, CountableItem.Type consumable2 ) : this()
        {
            Room = room;
            NodeSet = nodeSet;
            Weapon1 = weapon1;
            Weapon2 = weapon2;
            Consumable1 = consumable1;
            Consumable2 = consumable2;
        }

        /// <summary>
        /// Always two entries, and the same weapon can appear twice.
        /// </summary>
        public WeaponType[] GetAvailableWeapons()
        {
            return new WeaponType[] { Weapon1, Weapon2 };
        }
        public CountableItem.Type[] GetAvailableConsumables()
        {
            // Equal consumables collapse to one entry, so a room offering the same item twice
            // lists it once.
            if (Consumable1 == Consumable2)
                return new CountableItem.Type[] { Consumable1 };

            return new CountableItem.Type[] { Consumable1, Consumable2 };
        }
    }

    /// <summary>
    /// Data fields come from the reference source; the *_ref fields and lists below are filled by
    /// Refresh from their matching id fields.
    /// </summary>
    public class MissionRef : TreeNodeRef, IOverridableRef
    {
        /// <summary>
        /// Used by boss_minds when boss_mind_ids is null or holds no entries.
        /// </summary>
        private const string DEFAULT_BOSS_MIND = "boss_assault_lvl5";

        /// <summary>
        /// Set by Refresh only when missions_set_id is non-empty; otherwise it keeps whatever value
        /// it had.
        /// </summary>
        public MissionsSetRef   missions_set_ref;
        /// <summary>
        /// Empty until Refresh parses convertedList; ChapterRef reads this list to find room packs.
        /// </summary>
        public List<RoomWaveSet> room_wave_sets = new List<RoomWaveSet>();

        /// <summary>
        /// Assigned only for trial missions, from the first one-time offer's store item.
        /// </summary>
        public StoreItemRef weapon_trial_item;

        public CurveRef     player_received_damage_curve_ref;

        public int          enemies_level_min;						// for mission slots representation
        public int          enemies_level_max;						// for mission slots representation

        public string       group_id;                               // optional for level extension purposes

        public string       location_id;
        public string       missions_set_id;
        /// <summary>
        /// Source text that Refresh reads into room_wave_sets with RefUtils.ReadAll.
        /// </summary>
        public string       convertedList;

        public string       lid_name;
        public int          order_number;
        public int          reset_timer;
        public int          ai_level;
        public int          sentry_gun_level;
        public string       lid_description_full;
        public string       chapter_id;
        public string       difficulty;
        public ObjectiveType      objective;
        public string       objective_parameter;
        public string       objective_parameter2;
        public int          time;
        public int          secondary_time;
        public string       reward_id_win;
        public string       reward_id_lose;
        public string       icon_prefab_path_briefing;
        public string       icon_prefab_path_result;
        public string       boss_mind_ids;
        public string       lid_boss_name;
        public string       player_received_damage_curve_id;
        public string       dropGroup_id;
        public string       resets_missions;
        public string       obsolete_missions;
        public HashSet<string>
                            obsolete_missions_list = new HashSet<string>();
        public MissionType  mission_type;
        public bool         hidden;
        public bool         tutorial;
        public bool         block_cva;
        public bool         extra_dlc;
        public int          intel;
        public int          intel_required;
        public WeaponType   weapon_required;
        public int          weapon_power_required;
        public bool         rate_me_trigger;

        public int          mission_number;
        public int          mission_level;
        public int          mission_progress;
        /// <summary>
        /// These placeholders are replaced by the looked-up entries when Refresh runs.
        /// </summary>
        public MissionTypeRef mission_type_ref      = new MissionTypeRef();
        public ChapterRef   chapter_ref             = new ChapterRef();
        public LocationRef  location_ref            = new LocationRef();
        public List<OneTimeOfferRef> one_time_offer_refs = new List<OneTimeOfferRef>();

        public string       boss_head;
        public string       boss_body;
        public string       boss_legs;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }

        /// <summary>
        /// Runs after reference data is loaded, since it looks up other entries by id;
        /// PVPWalledGardenBotRef overrides it with an empty body.
        /// </summary>
        public virtual void Refresh()
        {
            room_wave_sets = RefUtils.ReadAll<RoomWaveSet>(convertedList);
            foreach (RoomWaveSet set in room_wave_sets)
            {
                // Every room of every wave set must exist as a RoomRef.
                string roomRef = set.Room;
                Assertion.Check(reference.Get<RoomRef>(roomRef) != null, "Cannot find RoomRef for id = {0}", roomRef);
            }

            // Cleared first so a repeated Refresh does not add the same offers twice.
            one_time_offer_refs.Clear();
            List<OneTimeOfferRef> oto_list = reference.GetAll<OneTimeOfferRef>();
            foreach (var oto in oto_list)
            {
                if (oto.Get_mission_id() == id)
                    one_time_offer_refs.Add(oto);
            }

            // A mission with any one-time offer must not set rate_me_trigger.
            if (one_time_offer_refs.Count > 0)
                Assertion.Check(rate_me_trigger == false, "Mission with OTO shouldn't trigger RateMe Dialog!");

            // The MissionTypeRef id is the enum name, so a trial mission looks up "trial".
            mission_type_ref = reference.Get<MissionTypeRef>(mission_type.ToString());

            // A trial must be outside any set, non-repeatable, and have at least one one-time
            // offer.
            if (mission_type == MissionType.trial)
            {
                Assertion.Check(missions_set_ref == null, "Weapon Trial ({0}) should not be in set!", id);
                Assertion.Check(reset_timer == 0, "Weapon Trial ({0}) should not be repeatable!", id);
                Assertion.Check(one_time_offer_refs.Count > 0,  "No OTO in Weapon Trial MissionRef: {0}!", id);

                PlayerWeaponRef playerWeaponRef = null;
                // The first offer fixes the trial weapon; each later offer's store item must
                // resolve to that same PlayerWeaponRef instance.
                for (int i = 0; i < one_time_offer_refs.Count; i++)
                {
                    StoreItemRef storeItemRef = reference.Get<StoreItemRef>(one_time_offer_refs[i].Get_store_item_id());
                    PlayerWeaponRef currentPlayerWeaponRef = reference.Find<PlayerWeaponRef>(storeItemRef.Get_item_id());
                    if (i == 0)
                    {
                        weapon_trial_item = storeItemRef;
                        playerWeaponRef = currentPlayerWeaponRef;
                        Assertion.Check(playerWeaponRef != null, "Can't find weapon ({0}) in Weapon Trial MissionRef: {1}", weapon_trial_item.id, id);
                    }
                    else
                    {
                        Assertion.Check(currentPlayerWeaponRef == playerWeaponRef, "Weapon Trial MissionRef {0} has OTO for wrong weapon {1}!", id, currentPlayerWeaponRef.id);
                    }
                }
            }

            location_ref = reference.Get<LocationRef>(location_id);
            chapter_ref = reference.Get<ChapterRef>(chapter_id);

            if (!string.IsNullOrEmpty(missions_set_id))
                missions_set_ref = reference.Get<MissionsSetRef>(missions_set_id);

            if (obsolete_missions != null && obsolete_missions.Length > 0)
                obsolete_missions_list = new HashSet<string>(obsolete_missions.Split(','));

            if (!string.IsNullOrEmpty(player_received_damage_curve_id))
                player_received_damage_curve_ref = reference.Get<CurveRef> (player_received_damage_curve_id);

            // Reward ids are optional, but when set they must name an existing RewardRef.
            Assertion.Check(string.IsNullOrEmpty(reward_id_win) || reference.Find<RewardRef>(reward_id_win) != null, "Can't find reward_id_win ({0}) in MissionRef: {1}", reward_id_win, id);
            Assertion.Check(string.IsNullOrEmpty(reward_id_lose) || reference.Find<RewardRef>(reward_id_lose) != null, "Can't find reward_id_lose ({0}) in MissionRef: {1}", reward_id_lose, id);
        }

        /// <summary>
        /// Non-boss missions needing an Assault weapon get "_LR" appended, so a trial with Assault
        /// gives "trial_LR", while a boss with Assault gives "boss".
        /// </summary>
        public string GetMissionTypeCode()
        {
            if (mission_type != MissionType.boss && weapon_required == WeaponType.Assault)
            {
                return mission_type + "_LR";
            }
            return mission_type.ToString();
        }

        /// <summary>
        /// Any object that is not a MissionRef compares as equal (0).
        /// </summary>
        public override int CompareTo(object another)
        {
            MissionRef other = another as MissionRef;
            if (other == null) return 0;

            // Missions of the same set compare by mission_number alone; other pairs fall back to
            // the base ordering.
            if (!string.IsNullOrEmpty(missions_set_id) && missions_set_id == other.missions_set_id)
                return mission_number.CompareTo(other.mission_number);

            return base.CompareTo(another);
        }

        public string Get_dropGroup_id()
        {
            return GetOverrideOrDefault("dropGroup_id", dropGroup_id);
        }

        /// <summary>
        /// Builds a new array on each read.
        /// </summary>
        public string[] boss_minds
        {
            get
            {
                if(boss_mind_ids == null)
                {
                    LoggerSingleton<AppLogger>.Warn("boss mind set not specified for mission " + id + " but requested; falling back to default boss_assault_lvl5");
                    return new string [] { DEFAULT_BOSS_MIND };
                }

                // Empty entries are dropped before trimming, so "a,,b " gives [a, b], but an entry
                // of only spaces stays as an empty string.
                string [] minds = boss_mind_ids.Split(',').Where(s => s.Length>0).ToArray();
                for(int i=0;i<minds.Length;++i)
                    minds[i] = minds[i].Trim();

                // we got a string with zero minds? easy enough to recover
                if(minds.Length == 0)
                {
                    LoggerSingleton<AppLogger>.Warn("boss mind set is empty for mission " + id + " but requested; falling back to default boss_assault_lvl5");
                    return new string[] { DEFAULT_BOSS_MIND };
                }

                return minds;
            }
        }
    }
}
