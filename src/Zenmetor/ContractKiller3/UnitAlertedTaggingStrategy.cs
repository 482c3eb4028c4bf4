/*
 * Puts the alert plate on any unit that shoots at the player, unless a pointing strategy already
 * tagged it. The alert is removed once the player aims at the unit while not in cover and not
 * moving, or when the unit's health changes. The pointing tags are looked up through the
 * controller passed in.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class UnitAlertedTaggingStrategy : TaggingStrategy
	{
		private UnitTagsController _tagsController;
		

		public UnitAlertedTaggingStrategy (UnitPlate.PlateType plateType, UnitTagsController tagsController) : base (plateType)
		{
			_tagsController = tagsController;
		}


		public override void OnShooted (Unit unit)
		{
			// Units already showing a pointing tag do not also get an alert.
			if (!_tagsController.WasTaggedByPointingTaggingStrategy (unit))
				TagAndAdd (unit);
		}


		public override void OnAimingTo (Actor.DestructibleActor actor)
		{
			var playerIsCovering = GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering();
			var playerIsMoving = GameplayController.PlayerController.IsPlayerMoving();

			if (!playerIsCovering && !playerIsMoving)
				UntagAndRemove (actor);
		}


		public override void OnHealthChanged (Actor.DestructibleActor actor)
		{
			// Any health change, damage included, removes the alert.
			UntagAndRemove (actor);
		}


		protected override bool ShouldBeTargetted (Actor.DestructibleActor actor)
		{
			// Every Unit qualifies; the filtering is done by the event handlers above.
			return actor is Unit;
		}
	}
}
