/*
 * Base plate-part behaviour under its own type, registered by UnitPlate as Tutorial.
 */
namespace Zenmetor.ContractKiller3.HUD
{
	public class TutorialIcon : UnitPlatePart
	{
	}
}
