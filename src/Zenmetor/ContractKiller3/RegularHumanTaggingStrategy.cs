/*
 * Selects human units that are not bosses for pointing-based tagging.
 */
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class RegularHumanTaggingStrategy : PointingTaggingStrategy
	{
		public RegularHumanTaggingStrategy (UnitPlate.PlateType plateType) : base (plateType)
		{
		}


		protected override bool ShouldBeTargetted (Actor.DestructibleActor actor)
		{
			// Non-Unit actors never qualify.
			var unit = actor as Unit;

			if (unit == null)
				return false;

			return unit.IsHuman && !unit.IsBoss;
		}
	}
}
