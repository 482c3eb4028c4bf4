/*
 * Weapon parameter entry whose only own member is a localization id.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class WeaponParameterRef : EntityRef, ILocRef
	{
		public string lid { get; set; }
	}
}
