/*
 * Turns inspector records of enemy class and count into concrete enemy ids. Each record is
 * repeated Count times, and each class name is then resolved: bosses come from mission data, and
 * other classes come from a cache of defensive unit refs grouped by class and filtered by the
 * mission's enemy level. Null or empty ids are dropped before spawning.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace SS
{
    public abstract class Action_SpawnEnemiesByType : Action_Spawn
    {
        [Serializable]
        public class EnemySpawnRecord
        {
            public string EnemyClass;
            public int Count;
        }

        public List<EnemySpawnRecord> SpawnRecords = new List<EnemySpawnRecord>();
		
		/// <summary>
		/// Lets a PvP mission's drone be returned only once per GetEnemyTypes call; the flag is
		/// reset at the start of each call.
		/// </summary>
		private bool _droneSpawned = false;

        public override void Init()
        {
            base.Init();
            FillClassesCache();
        }

        public override void Release()
        {
            ReleaseClassesCache();
            base.Release();
        }

        /// <summary>
        /// Example: records ("a", 2) and ("b", 1) give a, a, b. A count of zero or less adds
        /// nothing.
        /// </summary>
        public override List<string> GetEnemyClasses()
        {
            var enemyClasses = new List<string>();
            foreach (var record in SpawnRecords) {
                for (int i = 0; i < record.Count; i++) {
                    enemyClasses.Add(record.EnemyClass);
                }
            }

            return enemyClasses;
        }

        /// <summary>
        /// In PvP, two drone-class entries give the drone id and then null, and the null is
        /// filtered out, so only one drone spawns.
        /// </summary>
        public override List<string> GetEnemyTypes()
        {
			_droneSpawned = false;
			return GetEnemyClasses()
                .ConvertAll(enemyClass => GetEnemyId(enemyClass))
                .FindAll((string enemy) => !string.IsNullOrEmpty(enemy));
        }

        private string GetEnemyId(string enemyClass)
        {
            switch (enemyClass) {
                case "boss":
                    return GetEnemyId_Boss(enemyClass);
                case "sniper_boss_pvp":
                    return GetEnemyId_PVPBoss(enemyClass);
                default:
                    return GetEnemyId_Ordinary(enemyClass);
            }
        }

        /// <summary>
        /// determines id of enemy by enemyClass
        /// </summary>
        /// <param name="enemyClass">enemy class</param>
        private string GetEnemyId_Ordinary(string enemyClass) {
			// Rebuilds the cache on demand if Release has already run.
			if (_classesCache == null)
                FillClassesCache();

            Assertion.Check(_classesCache.ContainsKey(enemyClass), "Cannot find enemy class \"{0}\" in classes cache", enemyClass);
            var prototypes = _classesCache[enemyClass];
            Assertion.Check(prototypes.Count > 0, "Cannot find DefensiveUnitRef's for passed enemy class \"{0}\"", enemyClass);
            // In PvP, a class whose first prototype is a drone maps to the mission's own drone id
            // at most once per GetEnemyTypes call; any other such entry yields null.
            if (PrototypeGame.Mission.IsPVP && prototypes[0] is DroneRef) {
                if (PrototypeGame.Mission.DroneRef != null && !_droneSpawned) {
					_droneSpawned = true;
					return PrototypeGame.Mission.DroneRef.id; 
				}
				return null;
            }
            var level = PrototypeGame.Mission.GetEnemyLevel(prototypes[0].upgradable_type);
            var protosByLevel = prototypes.FindAll(defUnitRef => defUnitRef.level == level);
			// With no prototype at the exact level, the candidates become the last prototype at or
			// below that level (in cache order) plus the first prototype. For example, levels 1, 2
			// and 4 with target 3 give the level-2 and level-1 refs.
			if (protosByLevel.Count == 0) {
                Debug.LogError("unable to find unit with matching level "+enemyClass+" level "+level);
                var defUnit = prototypes.FindLast((defUnit_) => { return (defUnit_.level <= level);});
                if(defUnit!=null)
                {
                    protosByLevel.Add(defUnit);
                }
				protosByLevel.Add(prototypes[0]);
            }
            // Random.Range with integer bounds excludes the maximum, so the index runs from 0 to
            // Count - 1.
            var defUnitRef = protosByLevel[UnityEngine.Random.Range(0, protosByLevel.Count)];
            
			return defUnitRef.id;

        }

		private string GetEnemyId_Boss(string enemyClass) {
			return PrototypeGame.Mission.Ref.boss_minds[0];
		}

		private string GetEnemyId_PVPBoss(string enemyClass) {
            if (PrototypeGame.Mission == null || PrototypeGame.Mission.pvpBossData == null) {
                return "boss_pvp_sniper_1";
            }

			return PrototypeGame.Mission.pvpBossData.boss_minds[0];
		}

        // cache of all defensive unit refs separeted by classes
        private Dictionary<string, List<DefensiveUnitRef>> _classesCache = null; 

        /// <summary>
        /// Does nothing when the cache already exists. Otherwise it groups every DefensiveUnitRef
        /// by its enemyClass, keeping retrieval order within each group.
        /// </summary>
        public void FillClassesCache()
        {
            if (_classesCache != null)
                return;

            _classesCache = new Dictionary<string, List<DefensiveUnitRef>>();
			List<DefensiveUnitRef> allUnitRefs;
            allUnitRefs = Env.play.reference.GetAll<DefensiveUnitRef>();

            foreach (var unitRef in allUnitRefs) {
                List<DefensiveUnitRef> classList;
                if (!_classesCache.TryGetValue(unitRef.enemyClass, out classList)) {
                    classList = new List<DefensiveUnitRef>();
                    _classesCache.Add(unitRef.enemyClass, classList);
                }

                classList.Add(unitRef);

            }
        }

        public void ReleaseClassesCache()
        {
            _classesCache.Clear();
            _classesCache = null;
        }
    }
}
