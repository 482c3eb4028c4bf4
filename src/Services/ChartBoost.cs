/*
 * Service subclass that declares no members of its own.
 */
namespace Services
{
	public class ChartBoost : Service
	{
	}
}
