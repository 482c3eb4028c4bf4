/*
 * Applies the inherited comparison to the enemy count on one frontline.
 */
namespace SS {
	public class Condition_UnitsCountOnFrontline : Condition_UnitsCount {
		public int Frontline;

		protected override int GetUnitsCount() {
			return Room.FrontlineController.EnemiesCountOnFrontline(Frontline);
		}
	}
}
