/*
 * Marker subclass giving the sticky grenade button its own type for lookup.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class StickyGrenadePlatePart : ActionButtonPlatePart
	{
	}
}
