/*
 * Applies the inherited comparison to the enemy count in one zone.
 */
namespace SS {
	public class Condition_UnitsCountOnZone : Condition_UnitsCount {
		public int Zone;

		protected override int GetUnitsCount() {
			return Room.FrontlineController.EnemiesCountOnZone(Zone);
		}
	}
}
