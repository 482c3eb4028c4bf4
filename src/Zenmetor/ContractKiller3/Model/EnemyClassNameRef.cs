/*
 * Reference entry mapping an enemy class string to a localization id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class EnemyClassNameRef : EntityRef, ILocRef
	{
		public string enemy_class;
		public string lid {get; set;}
	}

}
