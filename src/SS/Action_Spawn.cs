/*
 * Base for spawning actions. Subclasses supply enemy ids and spawn nodes; Perform logs both lists,
 * then hands them to the spawner together with the element's Room and the war-state flag.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;

namespace SS
{
	public abstract class Action_Spawn : Action
	{
		public abstract List<string> GetEnemyClasses();
		public abstract List<string> GetEnemyTypes();
		public abstract List<EnemySpawnNode> GetSpawnNodes();

		/// <summary>
		/// When true, which is the default, spawned enemies are created in war state; the value
		/// goes straight to Spawner.Create.
		/// </summary>
		public bool SpawnInWarState = true;

        public override void Init()
        {
            base.Init();
        }

        public override void Release()
        {
            base.Release();
        }

        public override void Perform()
        {
            Spawn(GetEnemyTypes(), GetSpawnNodes());
        }

		private void Spawn(List<string> enemyTypes, List<EnemySpawnNode> spawnNodes)
		{
            Logger.Info("Spawning \"{0}\" on nodes \"{1}\"", string.Join(", ", enemyTypes.ToArray()), string.Join(", ", spawnNodes.ConvertAll(node => node.name).ToArray()));
            Spawner.Create(enemyTypes, spawnNodes, Room, SpawnInWarState);
		}

		public class Logger: LoggerSingleton<Logger>
		{
			public Logger()
			{
				Logger.SetLoggerName("SS.Action_Spawn");
			}
		}
	}
}
