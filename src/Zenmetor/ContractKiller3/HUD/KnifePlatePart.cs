/*
 * Marker subclass giving the knife action button its own type for lookup.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class KnifePlatePart : ActionButtonPlatePart
	{
	}
}
