/*
 * Tracks the units and explosives that belong to one room's object hierarchy. SpawnAllUnits
 * activates the explosives and non-player units already placed under the room. SpawnUnitOnNode
 * takes a unit from the level's pool and puts it on a spawn node. Both go through AddUnit, which
 * links the unit to the room, watches for its destruction and announces its birth. When a tracked
 * unit is destroyed, it is dropped and a death message is sent, followed by a last-unit message
 * once none remain.
 */
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RoomUnitController : MonoBehaviour, Message.ISubscriber, MessageUnitCorpseChanged.ISubscriber
	{
		private Room _room;
		private readonly List<GameObject> _corpses = new List<GameObject>();

		public List<Unit> Units { get; private set; }
		public List<ExplosiveActor> Explosives { get; private set; }

		public IEnumerable<GameObject> Corpses
		{
			get { return _corpses; }
		}

		private void Awake()
		{
			// Must run before SpawnAllUnits or SpawnUnitOnNode, which use _room and the lists
			// created here.
			_room = GetComponent<Room>();
			Units = new List<Unit>();
			Explosives = new List<ExplosiveActor>();
			GameMessenger.Get<MessageUnitCorpseChanged>().Subscribe(this);
		}

		/// <summary>
		/// Destroyed units have already unsubscribed in OnUnitDestructed; this loop covers the
		/// units still alive and skips entries Unity reports as destroyed.
		/// </summary>
		private void OnDestroy()
		{
			GameMessenger.Get<MessageUnitCorpseChanged>().Unsubscribe(this);
			foreach (Unit unit in Units)
			{
				if (unit != null)
				{
					unit.destructedEvent -= OnUnitDestructed;
				}
			}
		}

		/// <summary>
		/// Can be called again: explosives and units already tracked are skipped. Explosives are
		/// gathered including inactive ones, but units only when active, and the player unit is
		/// never tracked.
		/// </summary>
		public void SpawnAllUnits()
		{
			UnitNodesSet nodesSet = _room.Nodes.GetNodesSet();
			foreach (ExplosiveActor explosive in GetComponentsInChildren<ExplosiveActor>(true))
			{
				if (Explosives.Contains(explosive))
				{
					continue;
				}
				// An explosive with no sets listed belongs to every set; one whose sets omit the
				// room's current set is destroyed.
				if (explosive.Sets != null && explosive.Sets.Count > 0 && !explosive.Sets.Contains(nodesSet))
				{
					Destroy(explosive.gameObject);
					continue;
				}
				// Ref data for the explosive's type is optional; without a match, InitFromRef is
				// skipped.
				ExplosiveObjectRef explosiveRef = Env.play.reference.GetAll<ExplosiveObjectRef>().Find(r => r.type == explosive.Type);
				if (explosiveRef != null)
				{
					explosive.InitFromRef(explosiveRef);
				}
				explosive.Activate();
				Explosives.Add(explosive);
			}

			foreach (Unit unit in GetComponentsInChildren<Unit>())
			{
				if (!Units.Contains(unit) && !(unit is PlayerUnit))
				{
					AddUnit(unit, false);
				}
			}
		}

		/// <summary>
		/// The pooled unit is moved under the room and given the node's position and rotation
		/// before AddUnit; placeable units are also bound to the node.
		/// </summary>
		public void SpawnUnitOnNode(string unitId, EnemySpawnNode node, bool inWarState)
		{
			Unit unit = Level.Instance.UnitsPool.GetUnit(unitId);
			unit.transform.parent = transform;
			unit.transform.position = node.transform.position;
			unit.transform.rotation = node.transform.rotation;
			if (unit is IActorPlaceable)
			{
				(unit as IActorPlaceable).placingBehaviour.PlaceOnNode(node);
			}
			AddUnit(unit, inWarState);
		}

		/// <summary>
		/// Returns the units plus the unexploded explosives that lie within radius of center,
		/// inclusive.
		/// </summary>
		public List<DestructibleActor> GetActorsInRadius(Vector3 center, float radius)
		{
			List<DestructibleActor> actors = new List<DestructibleActor>(GetUnitsInRadius(center, radius).ConvertAll(u => (DestructibleActor)u));
			foreach (ExplosiveActor explosive in Explosives)
			{
				if (explosive != null && !explosive.Exploded && Vector3.Distance(explosive.transform.position, center) <= radius)
				{
					actors.Add(explosive);
				}
			}
			return actors;
		}

		public List<Unit> GetUnitsInRadius(Vector3 center, float radius)
		{
			return Units.FindAll(u => u != null && Vector3.Distance(u.transform.position, center) <= radius);
		}

		/// <summary>
		/// A disappeared corpse is dropped. Any other state adds the corpse once, but only while at
		/// least one unit under this room is destructed.
		/// </summary>
		public void OnUnitCorpseChanged(GameObject corpse, MessageUnitCorpseChanged.CorpseState state)
		{
			if (state == MessageUnitCorpseChanged.CorpseState.Disappeared)
			{
				_corpses.Remove(corpse);
			}
			else if (!_corpses.Contains(corpse) && System.Array.Exists(GetComponentsInChildren<Unit>(), u => u.destructible.isDestructed))
			{
				_corpses.Add(corpse);
			}
		}

		/// <summary>
		/// The room is set before Activate, and MessageUnitBorn goes out last, so listeners see a
		/// unit that is already linked and tracked.
		/// </summary>
		private void AddUnit(Unit unit, bool inWarState)
		{
			unit.roomBehaviour.SetRoom(_room);
			Units.Add(unit);
			unit.Activate();
			unit.destructedEvent += OnUnitDestructed;
			GameMessenger.Get<MessageUnitBorn>().Send(unit, inWarState);
		}

		/// <summary>
		/// Unsubscribes first, so each unit reports at most once. An untracked unit sends nothing,
		/// and MessageLastUnitDied follows the death message when the list empties.
		/// </summary>
		private void OnUnitDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Unit unit = actor as Unit;
			actor.destructedEvent -= OnUnitDestructed;
			if (!Units.Remove(unit))
			{
				return;
			}
			GameMessenger.Get<MessageUnitDied>().Send(unit, weapon, hitable);
			if (Units.Count == 0)
			{
				GameMessenger.Get<MessageLastUnitDied>().Send();
			}
		}
	}
}
