/*
 * Holds integer codes for two unit actions: Walk is 0, Smoke is 1.
 */
namespace Zenmetor.ContractKiller3
{
	public static class ActionType
	{
		public const int Walk = 0;
		public const int Smoke = 1;
	}
}
