/*
 * Declares a subclass that adds nothing, so it behaves exactly like PlayerFiringCrosshair.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class CheatsCrosshair : PlayerFiringCrosshair
	{

	}
}
