/*
 * League entry with an icon path, a priority number and a localization id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class PVPEventLeagueRef: EntityRef, ILocRef
	{
		public string icon_path;
		public int priority;

		public string lid { get; set; }
	}
}
