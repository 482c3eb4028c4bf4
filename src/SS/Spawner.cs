/*
 * Spawns a batch of units over time. Create makes a new game object that pairs each unit id with a
 * random compatible node. Each chosen node is dropped from the candidates so no two units share
 * one, and a timed record is queued per unit. Update runs every record that is due and removes it,
 * and the object destroys itself once the queue is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace SS {
	public class Spawner : MonoBehaviour {
		public class Logger : LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("SS.Spawner");
			}
		}

		private const string SPAWNER_NAME = "Spawner";

		private RoomUnitController _unitController;
		private List<SpawnRecord> _spawns;
		private bool _spawnInWarState = false;

		public static void Create(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Room room, bool spawnInWarState) {
			Spawner newInstance = new GameObject(SPAWNER_NAME).AddComponent<Spawner>();
			newInstance.Spawn(unitIds, spawnNodes, room, spawnInWarState);
		}

		private void Update() {
			if (_spawns != null) {
				// Walks backward so RemoveAt does not shift records that have not been visited
				// yet.
				for (int i = _spawns.Count - 1; i >= 0; --i) {
					SpawnRecord record = _spawns[i];
					if (record.IsReadyToSpawn()) {
						record.Spawn();
						_spawns.RemoveAt(i);
					}
				}

				// An empty unit list also ends here, on the first update.
				if (_spawns.Count <= 0) {
					DestroySelf();
				}
			}
		}

		private void OnDestroy() {
			_unitController = null;
			if (_spawns != null) {
				_spawns.Clear();
				_spawns = null;
			}
		}

		private void Spawn(List<string> unitIds, List<EnemySpawnNode> spawnNodes, Room room, bool spawnInWarState) {
			_spawnInWarState = spawnInWarState;
			_unitController = room.UnitController;
			CreateSpawnRecords(unitIds, spawnNodes);
		}

		private void CreateSpawnRecords(List<string> unitIds, List<EnemySpawnNode> spawnNodes) {
			_spawns = new List<SpawnRecord>();
			// Works on a copy so that removing used nodes leaves the caller's list unchanged.
			List<EnemySpawnNode> availableSpawnNodes = new List<EnemySpawnNode>(spawnNodes);
			foreach (string unitId in unitIds) {
				EnemySpawnNode node = FindSpawnNode(unitId, availableSpawnNodes);
				Assertion.Check(node != null, "Cannot find spawn node for unit \"{0}\" in nodes \"{1}\"", unitId, string.Join(", ", availableSpawnNodes.ConvertAll(new System.Converter<EnemySpawnNode, string>(delegate(EnemySpawnNode spawnNode) { return spawnNode.name; })).ToArray()));
				Logger.Info("Unit {0} will be spawned on node {1} after {2} seconds", unitId, node.name, node.Delay);
				_spawns.Add(new SpawnRecord(unitId, node, SpawnFunction));
				availableSpawnNodes.Remove(node);
			}
		}

		private EnemySpawnNode FindSpawnNode(string unitId, List<EnemySpawnNode> spawnNodes) {
			string enemyClass = Env.play.reference.Get<DefensiveUnitRef>(unitId).enemyClass;
			// A node qualifies when its comma-separated class list names the unit's enemy class;
			// for example, "a,b" matches class "b".
			List<EnemySpawnNode> compatibleSpawnNodes = spawnNodes.FindAll(delegate(EnemySpawnNode node) { return CommaSeparatedStringContains(node.EnemyClassesList, enemyClass); });
			if (compatibleSpawnNodes.Count > 0) {
				// The integer overload of Random.Range excludes the maximum, so any index from 0
				// to Count-1 can be picked.
				return compatibleSpawnNodes.ElementAt(Random.Range(0, compatibleSpawnNodes.Count));
			}
			return null;
		}

		private static bool CommaSeparatedStringContains(string sourceString, string stringToFind) {
			// Split does not trim the parts, so "a, b" yields " b", which does not match "b".
			return sourceString.Split(new char[] {','}).Contains(stringToFind);
		}

		private void SpawnFunction(string unitId, EnemySpawnNode spawnNode) {
			// Every unit uses the war-state flag that was passed to Create.
			_unitController.SpawnUnitOnNode(unitId, spawnNode, _spawnInWarState);
			Logger.Info("Unit {0} spawned on node {1}", unitId, spawnNode.name);
		}

		private void DestroySelf() {
			Logger.Info("All units spawned, destroying self");
			Destroy(gameObject);
		}
	}
}
