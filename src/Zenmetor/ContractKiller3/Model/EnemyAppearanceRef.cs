/*
 * Bodyparts holds head, body and legs strings; the appearance entry maps a tag to navmesh and part
 * set ids.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class Bodyparts
    {
        public string Head;
        public string Body;
        public string Legs;//may be null
    }

	public class EnemyAppearanceRef : EntityRef
	{
		public string enemy_appearance_tag;
		public string navmesh_id;
		public string heads_set_id;
		public string bodies_set_id;
	    public string legs_set_id;
	}
}
