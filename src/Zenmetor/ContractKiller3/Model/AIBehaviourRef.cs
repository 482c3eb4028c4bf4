/*
 * Holds the tuning values for one humanoid AI behaviour as plain public fields on top of
 * EntityRef, with no methods or validation of its own. The fields fall into groups by prefix:
 * peaceful idling, low and full alert reactions, acting from cover, shooting sessions, sniper
 * flashes, relocation, the jg_ phase timings, model scale, weapon grip, reload time and knife
 * vulnerability. Most timings and counts come as min and max pairs. Nothing in this class checks
 * that a min is not greater than its max, so the data itself must keep that order.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.Model
{

    public class AIBehaviourRef : EntityRef
    {

        /// <summary>
        /// With no explicit values these number 0 to 3 in the order listed, so reordering the
        /// members changes the integers they stand for.
        /// </summary>
        public enum BehaviourType
        {
            normal,
            sniper,
            rocketeer,
            juggernaut
        }

        public BehaviourType behaviour_type;

        public float peace_min_pause_before_action;
        public float peace_max_pause_before_action;
        public float peace_min_time_on_node;
        public float peace_max_time_on_node;
        public float peace_default_random_animation_probability;
        public float peace_default_switch_pose_probability;

        public bool allow_shooting_when_alerted;
        /// <summary>
        /// The burst sizes are whole counts, unlike the float durations, probabilities and
        /// distances in the rest of the alert group.
        /// </summary>
        public int alert_burst_size_min;
        public int alert_burst_size_max;
        public float low_alert_pause_min_duration;
        public float low_alert_pause_max_duration;
        public float low_alert_reaction_probabiility;
        public float low_alert_additional_action_probability;
        public float low_alert_long_range_threshold_meters;
        public float low_alert_long_range_min_seek_duration;
        public float low_alert_long_range_max_seek_duration;
        public float alert_one_step_closer_distance;

        public float covered_state_min_delay_before_action_attempts;
        public float covered_state_max_delay_before_action_attempts;
        public float repeat_rate_for_action_attempts;

        public float shooting_session_min_aiming_time;
        public float shooting_session_max_aiming_time;
        public float shooting_session_min_overall_time;
        public float shooting_session_max_overall_time;
        public float shooting_session_min_burst_time;
        public float shooting_session_max_burst_time;
        public float shooting_session_min_pause_time;
        public float shooting_session_max_pause_time;
        public float shooting_session_burst_hit_probability;
        public float sniper_min_flash_time;
        public float sniper_max_flash_time;

        public bool allow_relocation;
        public bool use_relocation_tickets;

        public float hp_portion_left_when_start_want_to_relocate_asap;
        public int min_shooting_sessions_before_relocation_desired;
        public int max_shooting_sessions_before_relocation_desired;
        public float min_time_on_node_before_relocation_allowed;

        public float jg_path_node_wait_min_time;
        public float jg_path_node_wait_max_time;
        public float jg_shooting_phase_min_time;
        public float jg_shooting_phase_max_time;
        public float jg_idle_phase_min_time;
        public float jg_idle_phase_max_time;

        public float model_scale_min;
        public float model_scale_max;

        public WeaponGrip weapon_grip;

        public float reload_time;

        public bool knife_vulnerability;

    }
}
