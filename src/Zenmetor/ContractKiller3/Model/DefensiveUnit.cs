/*
 * Defines the data records for the enemy units a base can field. DefensiveUnitRef holds what every
 * unit shares: class, appearance, prefab paths, power, health, type, level and sounds. GuardRef
 * adds weapon, vision, behaviour and corpse settings, and BossRef reuses GuardRef unchanged.
 * DroneRef and SentryGunRef add firing, damage-radius, rotation and sound settings. DroneRef,
 * GuardRef and SentryGunRef each also implement IBaseDamageRef.
 */
using System;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{

    /// <summary>
    /// Abstract, so each entry is always one of its subclasses.
    /// </summary>
    public abstract class DefensiveUnitRef : EntityRef, ILevelRef, IShootSoundRef, ITypeRef
    {
        public string enemyClass;
        public UpgradableType upgradable_type;
        public string enemy_appearance_tag;
        public string prefab_path;
        public string head_prefab_path;
        public string body_prefab_path;
        public string legs_prefab_path;
        public int power;
        public float health;
        
        public string type { get; set; }
        public int level { get; set; }
        public string reload_sound_id { get; set; }
        public string shoot_sound_id { get; set; }
    }

    /// <summary>
    /// Differs from GuardRef only in its type, which code can test with is.
    /// </summary>
    public class BossRef : GuardRef
    {
    }

    /// <summary>
    /// Unlike SentryGunRef, it has relocation intervals, a drone_type and a drone_link.
    /// </summary>
    public class DroneRef : DefensiveUnitRef, IBaseDamageRef
    {
        public DroneType drone_type { get; set; }
        public bool is_stun { get; set; }
        public float dispersion { get; set; }
        public string drone_link { get; set; }
        public float damage_value { get; set; }
        public float damage_through_cover { get; set; }
        public float damage_reduced { get; set; }
        public float full_dmg_radius { get; set; }
        public float reduced_dmg_radius { get; set; }
        public float fire_rate { get; set; }
        public float spin_up_time { get; set; }
        public float rotation_time { get; set; }
        public float shooting_interval_min { get; set; }
        public float shooting_interval_max { get; set; }
        public float shooting_duration_min { get; set; }
        public float shooting_duration_max { get; set; }
        public float relocation_interval_min { get; set; }
        public float relocation_interval_max { get; set; }
        public string activate_sound_id { get; set; }
        public string death_sound_id { get; set; }
        public string idle_sound_id { get; set; }
        public string move_sound_id { get; set; }
        public string shoot_sound_id { get; set; }
        public int rebate_tc { get; set; }
    }

    public class GuardRef : DefensiveUnitRef, IBaseDamageRef
    {
        /// <summary>
        /// Defaults to one pellet per shot when the data leaves it unset.
        /// </summary>
        public int pellets_per_shot = 1;

        public float cover_damage_value;       
        public float explosion_inner_radius;
        public float explosion_outer_radius;
        public float outer_damage;
        public string prefab_third_view;
        public int bullets_in_burst;
        public float fire_rate;
        public float reload_time;
        public int clip_size;
        public float dispersion;

        public bool headshot_immune;

        /// <summary>
        /// These vision cone defaults stand whenever the data leaves the fields unset.
        /// </summary>
        public float vision_cone_length = 10.0f;
        public float vision_cone_base_width = 1.0f;
        public float vision_cone_angle = 180.0f;

        public string behaviour;
        public float peace_time_on_node;
        public float peace_moving_speed;

        public float ragdoll_bake_time;
        public float corpse_disappearance_time;

        public bool is_stun { get; set; }
        public float damage_value { get; set; }

        /// <summary>
        /// Built fresh on every read: behaviour is split on commas, empty pieces are dropped and
        /// the rest are trimmed, so "normal, sniper," gives ["normal","sniper"]. Empty pieces are
        /// removed before trimming, so a blank piece such as " " survives as an empty string. A
        /// null behaviour makes Split throw.
        /// </summary>
        public string[] behaviour_list
        {
            get
            {
                var res = behaviour.Split(',').Where(s => s.Length > 0).ToArray();
                for (var i = 0; i < res.Length; ++i)
                {
                    res[i] = res[i].Trim();
                }
                return res;
            }
        }
    }

    /// <summary>
    /// Shares most damage and timing properties with DroneRef, but spells spin-up as spinup_time
    /// and has rotation and spin-up sound ids instead of move and idle sounds.
    /// </summary>
    public class SentryGunRef : DefensiveUnitRef, IBaseDamageRef
    {
        public bool is_stun { get; set; }
        public float dispersion { get; set; }
        public float damage_value { get; set; }
        public float damage_through_cover { get; set; }
        public float damage_reduced { get; set; }
        public float fire_rate { get; set; }
        public float rotation_time { get; set; }
        public float spinup_time { get; set; }
        public float full_dmg_radius { get; set; }
        public float reduced_dmg_radius { get; set; }
        public float shooting_interval_min { get; set; }
        public float shooting_interval_max { get; set; }
        public float shooting_duration_min { get; set; }
        public float shooting_duration_max { get; set; }
        public string rotation_sound_id { get; set; }
        public string spinup_start_sound_id { get; set; }
        public string spinup_end_sound_id { get; set; }
        public string spinup_loop_sound_id { get; set; }
        public string activate_sound_id { get; set; }
        public string death_sound_id { get; set; }
    }
}
