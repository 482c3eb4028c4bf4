/*
 * Holds one pending spawn. The due time is fixed at construction as the current game time plus the
 * node's delay, and Spawn passes the unit id and node to the supplied callback.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS {
	public class SpawnRecord {
		private readonly String _unitId;
		private readonly EnemySpawnNode _spawnNode;
		private readonly Action<String, EnemySpawnNode> _spawnFunction;
		private float _timeToSpawn;

		public SpawnRecord(String unitId, EnemySpawnNode spawnNode, Action<String, EnemySpawnNode> spawnFunction) {
			_unitId = unitId;
			_spawnNode = spawnNode;
			_spawnFunction = spawnFunction;
			_timeToSpawn = Time.time + _spawnNode.Delay;
		}

		public bool IsReadyToSpawn() {
			return Time.time >= _timeToSpawn;
		}

		public void Spawn() {
			_spawnFunction.Invoke(_unitId, _spawnNode);
		}
	}
}
