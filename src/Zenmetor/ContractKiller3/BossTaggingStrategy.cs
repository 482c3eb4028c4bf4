/*
 * Selects human units flagged as boss for the pointing-based tagging rules of its base, and sends
 * a boss-tagged message after each attempt on one.
 */
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class BossTaggingStrategy : PointingTaggingStrategy
	{
		public BossTaggingStrategy (UnitPlate.PlateType plateType) : base (plateType)
		{
		}


		protected override bool ShouldBeTargetted (Actor.DestructibleActor actor)
		{
			var unit = actor as Unit;

			if (unit == null)
				return false;

			return unit.IsHuman && unit.IsBoss;
		}


		protected override void TagAndAdd (Actor.DestructibleActor actor)
		{
			base.TagAndAdd (actor);

			// Sent after every tagging attempt on a boss, even when the base added no tag because
			// it was disabled, already tagged or rejected.
			if (ShouldBeTargetted (actor))
				GameMessenger.Get<MessageBossTagged>().Send();
		}
	}
}
