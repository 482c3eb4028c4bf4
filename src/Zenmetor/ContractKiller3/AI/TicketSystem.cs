/*
 * Builds five TicketPool instances from a TicketSettings object, one per settings group, and
 * exposes each through a property with a private setter so states can draw tickets from it. The
 * settings values are copied into the pools at construction, so later edits to the TicketSettings
 * object do not reach them. DebugOnGUI stacks the pools' debug bars in a fixed order.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI
{
    public class TicketSystem
    {
        public TicketSystem(TicketSettings settings)
        {
            // Each pool receives its group's count, per-ticket cooldown and global cooldown, in
            // that constructor order.
            coveredShootingTickets =
                new TicketPool(
                    settings.max_covered_shooters,
                    settings.covered_shooters_ticket_cooldown,
                    settings.covered_shooters_global_cooldown);

            openSpaceShootingTickets =
                new TicketPool(
                    settings.max_open_space_shooters,
                    settings.open_space_shooters_ticket_cooldown,
                    settings.open_space_shooters_global_cooldown);

            relocationTickets =
                new TicketPool(
                    settings.max_relocations,
                    settings.relocation_ticket_cooldown,
                    settings.relocation_global_cooldown);

            randomIdleAnimationTickets =
                new TicketPool(
                    settings.max_peace_random_anims,
                    settings.peace_random_anim_ticket_cooldown,
                    settings.peace_random_anim_global_cooldown);

            randomAlertReactionTickets =
                new TicketPool(
                    settings.max_alert_random_reactions,
                    settings.alert_random_reaction_ticket_cooldown,
                    settings.alert_random_reaction_global_cooldown);
        }

        public TicketPool coveredShootingTickets { get; private set; }
        public TicketPool openSpaceShootingTickets { get; private set; }
        public TicketPool relocationTickets { get; private set; }
        public TicketPool randomIdleAnimationTickets { get; private set; }
        public TicketPool randomAlertReactionTickets { get; private set; }

        public void DebugOnGUI(Rect screenRect)
        {
            var rc = screenRect;
            // Every pool gets a 12-pixel row stacked downward from the top of screenRect, so the
            // five rows take 60 pixels whatever the height of screenRect.
            rc.height = 12f;

            coveredShootingTickets.DebugOnGUI(rc);
            rc.y += rc.height;

            openSpaceShootingTickets.DebugOnGUI(rc);
            rc.y += rc.height;

            relocationTickets.DebugOnGUI(rc);
            rc.y += rc.height;

            randomIdleAnimationTickets.DebugOnGUI(rc);
            rc.y += rc.height;

            randomAlertReactionTickets.DebugOnGUI(rc);
            rc.y += rc.height;
        }
    }
}
