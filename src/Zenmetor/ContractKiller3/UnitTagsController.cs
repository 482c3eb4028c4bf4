/*
 * Routes gameplay messages to a fixed list of tagging strategies and turns their tag and untag
 * calls into MessageUnitPlatePart sends. Start subscribes only to the gameplay-loaded message.
 * When that message arrives, the controller subscribes to gameplay events, builds and starts the
 * strategies, and begins updating them every frame. Each event reaches every strategy in list
 * order. Each tag or untag passes a check that the actor exists, is not the protagonist and, if a
 * unit, shares the player's room. OnDestroy finishes the strategies and drops every subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.HUD;


namespace Zenmetor.ContractKiller3
{
	public class UnitTagsController : MonoBehaviour,
		GameplayLoadedMessage.ISubscriber,
		Message.ISubscriber,
		MessageAimingToDestructable.ISubscriber, MessageEnemyShootToPlayer.ISubscriber,
		MessageFinalSequence.ISubscriber, MessageHUDReset.ISubscriber,
		MessageTargetExplosionOccured.ISubscriber, MessageUnitDied.ISubscriber, MessageUnitHealthChanged.ISubscriber
	{
		/// <summary>
		/// Keeps Update idle until the strategies exist.
		/// </summary>
		private bool _started;
		/// <summary>
		/// Fetched once in Start and used by both strategy delegates.
		/// </summary>
		private MessageUnitPlatePart _message;
		/// <summary>
		/// Looked up lazily on the first actor check.
		/// </summary>
		private PlayerUnit _player;
		List<TaggingStrategy> _strategies;

		
		#region Unity's lifecycle

		private void Start ()
		{
			_message = GameMessenger.Get<MessageUnitPlatePart> ();
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe (this);
			_started = false;
		}


		private void Update()
		{
			if (_started)
				UpdateStrategies();
		}


		private void OnDestroy ()
		{
			FinishStrategies();
			GameMessenger.UnsubscribeFromAll (this);
		}

		#endregion


		/// <summary>
		/// Valid only after gameplay has loaded, while the strategy list exists.
		/// </summary>
		public bool WasTaggedByPointingTaggingStrategy (DestructibleActor actor)
		{
			foreach (var strategy in _strategies)
			{
				if (strategy is PointingTaggingStrategy && strategy.IsTagged (actor))
					return true;
			}
			return false;
		}


		#region ISubscriber's implementation

		public void OnGameplayLoaded ()
		{
			GameMessenger.Get<MessageEnemyShootToPlayer>().Subscribe (this);
			GameMessenger.Get<MessageAimingToDestructable>().Subscribe (this);
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe (this);
			GameMessenger.Get<MessageUnitDied>().Subscribe (this);
			GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe (this);
			GameMessenger.Get<MessageHUDReset> ().Subscribe (this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe (this);

			// _started is set last so Update only runs once the strategies are built and started.
			CreateStrategies();
			_started = true;
		}


		public void OnEnemyShootToPlayer (Unit unit)
		{
			ForEachStrategy (s => s.OnShooted (unit));
		}


		public void OnAimingToDestructable (DestructibleActor actor)
		{
			ForEachStrategy (s => s.OnAimingTo (actor));
		}


		public void OnUnitHealthChanged (DestructibleActor actor)
		{
			ForEachStrategy (s => s.OnHealthChanged (actor));
		}


		public void OnUnitDied (Unit unit, IWeapon weapon, Hitable hitable)
		{
			ForEachStrategy (s => s.OnDied (unit));
		}


		public void OnTargetExplosionOccured (ExplosiveActor explosive)
		{
			// An exploded target is treated as a death, so strategies untag it.
			ForEachStrategy (s => s.OnDied (explosive));
		}


		public void OnHUDReset ()
		{
			ForEachStrategy (s => s.OnHUDReset());
		}


		public void OnFinalSequence (MessageFinalSequence.Type type)
		{
			// Only the Started type reaches the strategies.
			if (type == MessageFinalSequence.Type.Started)
				ForEachStrategy (s => s.OnFinalSequence());
		}

		#endregion

		//------------------------------------------------------------
		#region Support methods

		private void ForEachStrategy (System.Action <TaggingStrategy> action)
		{
			foreach (var strategy in _strategies)
				action (strategy);
		}


		private void CreateStrategies()
		{
			_strategies = new List<TaggingStrategy>();
			FillStrategiesList();
			// InitStrategy assigns the delegates before Start, because once subscribed a strategy
			// may call Tag.
			ForEachStrategy (InitStrategy);
		}


		private void InitStrategy (TaggingStrategy strategy)
		{
			// Both delegates point back here, so every strategy sends through the same message and
			// actor check.
			strategy.Tag = OnTagged;
			strategy.Untag = OnUntagged;
			strategy.Start();
		}


		private void UpdateStrategies()
		{
			ForEachStrategy (s => s.Update());
		}


		private void FinishStrategies()
		{
			// Null when gameplay never loaded or the strategies were already finished.
			if (_strategies == null)
				return;

			ForEachStrategy (s => s.Finish());
			_strategies.Clear();
			// Dropping the list makes a second call return early.
			_strategies = null;
		}


		private void FillStrategiesList()
		{
			// List order is the dispatch order for every event; RegularHuman and SentryGun share
			// the Unit plate, Boss and explosives share Target.
			_strategies.Add (new UnitAlertedTaggingStrategy (UnitPlate.PlateType.Alert, this));
			_strategies.Add (new RegularHumanTaggingStrategy (UnitPlate.PlateType.Unit));
			_strategies.Add (new SentryGunTaggingStrategy (UnitPlate.PlateType.Unit));
			_strategies.Add (new BossTaggingStrategy (UnitPlate.PlateType.Target));
			_strategies.Add (new ExplosiveTargetTaggingStrategy (UnitPlate.PlateType.Target));
		}


		private bool VerifyActor (DestructibleActor actor)
		{
			if (_player == null)
			{
				_player = GameplayController.PlayerController.Protagonist;
				Assertion.Check (_player != null, "Cannot find PlayerUnit on scene");
			}

			// Example: an enemy unit in another room is rejected, so Tag returns false and the
			// strategy keeps it out of its set.
			if (actor == null || actor == _player || (actor is Unit && !(actor as Unit).roomBehaviour.InSameRoom (_player.roomBehaviour)))
				return false;

			return true;
		}


		private bool OnTagged (DestructibleActor actor, UnitPlate.PlateType plateType)
		{
			if (!VerifyActor (actor))
				return false;

			// The boolean is true for a tag here and false for an untag below.
			_message.Send (plateType, true, actor);
			return true;
		}


		private void OnUntagged (DestructibleActor actor, UnitPlate.PlateType plateType)
		{
			// Rejected actors get no untag message, although the calling strategy still drops them
			// from its set.
			if (!VerifyActor (actor))
				return;

			_message.Send (plateType, false, actor);
		}

		#endregion
	}
}
