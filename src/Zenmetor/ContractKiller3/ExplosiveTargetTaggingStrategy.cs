/*
 * Tags the explosives that the current destroy-object objective needs. Besides the pointing rules,
 * it tags explosives in bulk. In sniper rooms this happens when a wave spawns. Elsewhere it
 * happens when the player reaches a non-transitional, non-exit node, or when something dies,
 * provided that frontline has no enemies left. Start chooses one of the two subscriptions by room
 * type, and Finish or any objective result delivered to it drops every subscription.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public class ExplosiveTargetTaggingStrategy : PointingTaggingStrategy,
		Message.ISubscriber, MessageObjectiveResult.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber, MessageScript.ISubscriber
	{
		#region Constructor, Start, Finish

		public ExplosiveTargetTaggingStrategy (UnitPlate.PlateType plateType) : base (plateType)
		{
		}


		public override void Start ()
		{
			base.Start ();

			// Only one bulk trigger is subscribed: wave spawns in sniper rooms, node arrivals
			// elsewhere.
			if (GameplayController.CurrentRoom.IsSniper)
				GameMessenger.Get<MessageScript>().Subscribe (this);
			else
				GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe (this);
		}


		public override void Finish ()
		{
			GameMessenger.UnsubscribeFromAll (this);
			base.Finish ();
		}

		#endregion


		#region TaggingStrategy implementation

		public override void OnDied (Actor.DestructibleActor actor)
		{
			base.OnDied (actor);

			// A death may leave the player's current frontline without enemies, so tagging its
			// explosives is retried; TagInFrontline does nothing in sniper rooms or while enemies
			// remain.
			TagInFrontline (GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.Frontline);
		}


		protected override bool ShouldBeTargetted (Actor.DestructibleActor actor)
		{
			var objective = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;

			if (objective == null)
				return false;

			var explosive = actor as ExplosiveActor;
			// Only unexploded explosives that the objective lists qualify; under any other
			// objective type nothing qualifies.
			return explosive != null && !explosive.Exploded && objective.IsObjectiveExplosive (explosive);
		}

		#endregion


		#region Support methods

		public bool IsNodeExit (PlayerNode node)
		{
			// Finish nodes and the three exit objective nodes count as exits; other objective
			// types hit the break and return false.
			switch (node.Type)
			{
				case PlayerNode.NodeType.Finish:
					return true;
				case PlayerNode.NodeType.Objective:
					switch (node.NodeObjectiveType)
					{
						case PlayerNode.ObjectiveType.BomberExit:
						case PlayerNode.ObjectiveType.InfiltrateExit:
						case PlayerNode.ObjectiveType.GhostExit:
							return true;
					}
					break;
			}
			return false;
		}

		#endregion


		#region ISubscriber's implementation

		public void OnObjectiveResult (ObjectiveResult result)
		{
			GameMessenger.UnsubscribeFromAll (this);
		}


		public void OnPlayerNodeChangeFinished (PlayerNode node)
		{
			// Transitional and exit nodes never trigger frontline tagging.
			if (!node.IsTransitional && !IsNodeExit (node))
				TagInFrontline (node.Frontline);
		}


		public void OnScriptMessage (MessageScript.Type messageType)
		{
			if (messageType == MessageScript.Type.WaveSpawned && GameplayController.CurrentRoom.IsSniper)
			{
				foreach (var explosive in GameplayController.CurrentRoom.UnitController.Explosives)
					TagIfInSet (explosive);
			}
		}

		#endregion


		#region Support methods

		private void TagInFrontline (int frontline)
		{
			var room = GameplayController.CurrentRoom;
			// Example: arriving on frontline 2 with one enemy left tags nothing there; a later
			// death that brings the count to 0 tags frontline 2's explosives via OnDied.
			if (!room.IsSniper && room.FrontlineController.EnemiesCountOnFrontline (frontline) == 0)
			{
				foreach (var explosive in room.UnitController.Explosives)
				{
					if (explosive.Frontline == frontline)
						TagIfInSet (explosive);
				}
			}
		}


		private void TagIfInSet (ExplosiveActor actor)
		{
			// Actors with null or empty Sets are tagged directly; otherwise at least one non-null
			// entry is needed, and the break limits it to one call. Sets holding only nulls never
			// get tagged here.
			if (actor.Sets == null || actor.Sets.Count == 0)
				TagAndAdd (actor);
			else
			{
				foreach (var set in actor.Sets)
				{
					if (set != null)
					{
						TagAndAdd (actor);
						break;
					}
				}
			}
		}

		#endregion
	}
}
