/*
 * Default sizes and cooldowns, in seconds of Time.time, for five ticket pools. Each group is a
 * maximum ticket count, a per-ticket cooldown and a pool-wide cooldown, and TicketSystem passes
 * each triple to one TicketPool.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI
{
    public class TicketSettings
    {
        public int max_covered_shooters = 3;
        public float covered_shooters_ticket_cooldown = 1f;
        public float covered_shooters_global_cooldown = 0.5f;

        public int max_open_space_shooters = 10;
        public float open_space_shooters_ticket_cooldown = 1f;
        public float open_space_shooters_global_cooldown = 0.0f;
                
        public int max_relocations = 1;
        public float relocation_ticket_cooldown = 20f;
        public float relocation_global_cooldown = 1f;

        public int max_peace_random_anims = 4;
        public float peace_random_anim_ticket_cooldown = 6f;
        public float peace_random_anim_global_cooldown = 3f;

        public int max_alert_random_reactions = 2;
        public float alert_random_reaction_ticket_cooldown = 5f;
        public float alert_random_reaction_global_cooldown = 0.0f;
    }
}
