/*
 * Reference entry that ties an early-unlock item to a chapter id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class EarlyUnlockItemRef : EntityRef
	{
		public string	chapter_id { get; set; }
	}
}
