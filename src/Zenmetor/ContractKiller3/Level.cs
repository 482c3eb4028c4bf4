/*
 * Builds a mission level as a persistent singleton. LoadCoroutine loads each distinct nav mesh
 * scene used by the mission's rooms, creates navigation, loads and sets up each room in wave
 * order, links every room to its predecessor, caches the enemy units the rooms spawn, and then
 * loads the gameplay scene. Each loaded room must call RegisterRoom before the next frame, which
 * an assertion checks, so the room list follows the wave set order. The level destroys itself when
 * a level with another name is loaded and releases navigation only if it created it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Level : MonoBehaviour
	{
		private const int DIFFERENT_APPEARANCES_COUNT = 3;

		public static Level Instance { get; private set; }

		public List<Room> Rooms { get; private set; }
		public UnitsPool UnitsPool { get; private set; }

		private string _navMesh;
		private bool _navigationCreated;

		public static void Create()
		{
			// Only one level may exist at a time; Awake sets Instance.
			Assertion.Check(Instance == null, "Error in Level.Create(), Level.Instance already set");
			GameObject gameObject = new GameObject("Level");
			DontDestroyOnLoad(gameObject);
			gameObject.AddComponent<Level>();
		}

		public void RegisterRoom(Room room)
		{
			Rooms.Add(room);
		}

		public Room GetNextRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			// Null for the last room or for a room not in the list.
			return index >= 0 && index + 1 < Rooms.Count ? Rooms[index + 1] : null;
		}

		public Room GetPrevRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			return index > 0 ? Rooms[index - 1] : null;
		}

		public bool IsLastRoom(Room room)
		{
			return Rooms.Count > 0 && Rooms[Rooms.Count - 1] == room;
		}

		private void Awake()
		{
			Instance = this;
			Rooms = new List<Room>();
		}

		private void Start()
		{
			StartCoroutine(LoadCoroutine());
		}

		private void OnLevelWasLoaded(int level)
		{
			// The level survives only while the loaded level name equals the first nav mesh.
			if (Application.loadedLevelName != _navMesh)
			{
				Destroy(gameObject);
			}
		}

		private void OnDestroy()
		{
			if (_navigationCreated)
			{
				Navigation.Release();
			}
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private IEnumerator LoadCoroutine()
		{
			IReference reference = Env.play.reference;
			List<RoomWaveSet> waveSets = PrototypeGame.Mission.Ref.room_wave_sets;

			List<string> navMeshes = waveSets.SelectMany(w => reference.Get<RoomRef>(w.Room).GetNavMeshes()).Distinct().ToList();
			// The first nav mesh goes through Navigation.Load and becomes the name the level
			// checks on later loads; the others load additively.
			_navMesh = navMeshes[0];
			Navigation.Load(_navMesh);
			for (int i = 1; i < navMeshes.Count; i++)
			{
				Application.LoadLevelAdditive(navMeshes[i]);
			}
			// Waits a frame so the additive loads finish before pivots are collected.
			yield return null;
			Navigation.CreateObjectAndCollectPivots();
			_navigationCreated = true;

			UnitsPool = new MissionUnitsPool();
			// Initialized with the first room's nav mesh and the appearance count of 3.
			UnitsPool.Init(reference.Get<RoomRef>(waveSets[0].Room).nav_mesh, DIFFERENT_APPEARANCES_COUNT, reference);

			for (int i = 0; i < waveSets.Count; i++)
			{
				Room.LoadAdditive(reference.Get<RoomRef>(waveSets[i].Room).path);
				yield return null;
				// Room i must have registered itself during that frame, so index i addresses it.
				Assertion.Check(Rooms.Count == i + 1, "Room \"{0}\" was not loaded", waveSets[i].Room);
				Rooms[i].name = waveSets[i].Room;
				Rooms[i].Setup(waveSets[i]);
				Rooms[i].Init();
			}

			List<string> unitIds = new List<string>();
			for (int i = 0; i < Rooms.Count; i++)
			{
				Room room = Rooms[i];
				if (i > 0)
				{
					// Each room connects to the one before it, forming a chain in wave order.
					room.ConnectTo(Rooms[i - 1]);
				}

				NavigationPivot pivot = Navigation.GetPivotForRoom(room.name);
				Assertion.Check(pivot != null, "Cannot find navigation pivot for room \"{0}\"", room.name);
				room.SetNavigationPivot(pivot);

				RoomBatcher.Batch(room);
				room.SpawnDoors();

				// Includes inactive spawn actions; ids are gathered from every room, duplicates
				// included, and cached in one call.
				foreach (SS.Action_Spawn spawn in room.GetComponentsInChildren<SS.Action_Spawn>(true))
				{
					unitIds.AddRange(spawn.GetEnemyTypes());
				}
			}
			UnitsPool.CacheUnits(unitIds);

			Application.LoadLevelAdditive(LevelLoader.GAME_LEVEL);
			// Polls every frame until the gameplay controller and a loaded player controller
			// exist.
			while (!GameplayController.Present || GameplayController.PlayerController == null || !GameplayController.PlayerController.Loaded)
			{
				yield return null;
			}

			LoadingScreen.LoadComplete(() =>
			{
				LoadingScreen.Hide();
				GameMessenger.Get<LevelLoadedMessage>().Send();
			});
		}
	}
}
