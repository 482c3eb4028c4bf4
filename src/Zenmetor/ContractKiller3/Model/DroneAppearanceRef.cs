/*
 * Reference entry linking a drone appearance tag to navmesh and prefab ids.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class DroneAppearanceRef : EntityRef
	{
		public string enemy_appearance_tag;
		public string navmesh_id;
		public string prefab_id;
	}
}
