/*
 * Reference entry holding integer x and y coordinates for a location.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class LocationRef : EntityRef
	{
		public int x;
		public int y;
	}
}
