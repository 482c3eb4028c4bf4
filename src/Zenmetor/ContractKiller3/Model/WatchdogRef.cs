/*
 * Reference entry holding one duration value, which ShieldRef inherits.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class WatchdogRef : EntityRef
	{
		public float	duration;
	}
}
