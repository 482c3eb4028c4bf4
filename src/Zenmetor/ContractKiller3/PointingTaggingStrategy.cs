/*
 * Base for strategies that tag actors the player points at. Aiming tags only while the player is
 * neither in cover nor moving, a health change on an actor with hp above zero also tags it, and
 * enemy shots are ignored.
 */
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public abstract class PointingTaggingStrategy : TaggingStrategy
	{
		public PointingTaggingStrategy (UnitPlate.PlateType plateType) : base (plateType)
		{
		}


		public override void OnShooted (Unit unit)
		{
			//do nothing
		}


		public override void OnAimingTo (Actor.DestructibleActor actor)
		{
			var playerIsCovering = GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering();
			var playerIsMoving = GameplayController.PlayerController.IsPlayerMoving();

			if (!playerIsCovering && !playerIsMoving)
				TagAndAdd (actor);
		}


		public override void OnHealthChanged (Actor.DestructibleActor actor)
		{
			// Zero or negative hp never tags; removal on death comes from the base OnDied.
			if (actor.destructible.hp > 0f)
				TagAndAdd (actor);
		}
	}
}
