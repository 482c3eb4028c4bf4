using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

// Starts the game as the example does and taps its objects, for the tests of the game's jobs.
public static class Game
{
	// A new player: no save, no PlayerPrefs.
	public static void NewPlayer()
	{
		// File.Delete does not throw when the file is absent.
		File.Delete(StorageManager.GetPath("offline_progress.json"));
		File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
	}

	public static void StopServices()
	{
		// The services list is copied first, since shutdowns may change it.
		foreach (Service service in ((List<Service>)typeof(Env).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToArray())
		{
			Env.ShutdownService(service);
		}
		// The services that the game starts on demand are started anew, as in a new process.
		Env.droneTutorial = null;
	}

	public static void Boot()
	{
		StopServices();
		Engine.Reset();
		// What the last game's objects subscribed to dies with them, as with the process on a phone.
		((System.Collections.IList)typeof(GameMessenger).GetField("_messages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		// The map remembers the last selected mission and side panel in static fields: a new program starts without them.
		PVECampaignScreen.LastTimeSidePanelWasShown = false;
		typeof(PVECampaignScreen).GetField("_lastSelectedMissionId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((System.Collections.IDictionary)typeof(PVECampaignScreen).GetField("_lastSelectedPlateInChapter", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Env.OnUpdate = null;
		Env.flags = new FlagsWrapper<EnvFlags>();
		// The three levels the game loads by name.
		Engine.levels.AddRange(new[] { LevelLoader.BOOT_LEVEL, LevelLoader.MENU_LEVEL, LevelLoader.GAME_LEVEL });
		Application.LoadLevel(LevelLoader.BOOT_LEVEL);
		new GameObject("Env").AddComponent<EnvComponent>();
		// At most 900 frames until the landing screen; Boot itself does not fail when the screen
		// never comes, as with a boot that stops on an error dialog.
		for (int frame = 0; frame < 900 && !(ScreensManager.Instance != null && ScreensManager.Instance.GetCurrentScreen() is LandingScreen); frame++)
		{
			Engine.RunFrame();
		}
	}

	// Starts the game up to the landing screen; a test's exceptions are rethrown from then on.
	public static TopBoard Start()
	{
		Boot();
		Assert.IsType<LandingScreen>(ScreensManager.Instance.GetCurrentScreen());
		// Exceptions during the boot and these 120 frames are not rethrown.
		Engine.RunFrames(120);
		Engine.rethrowExceptions = true;
		return ScreensManager.Instance.TopBoard;
	}

	// Taps the object of that name ("Name#k": the k-th active one) and runs the frames that follow.
	public static void Tap(string name, int frames = 60)
	{
		// k counts from 1; with fewer matches ElementAtOrDefault gives null and the tap fails with
		// its message. A non-numeric k makes int.Parse throw.
		int hash = name.LastIndexOf('#');
		GameObject go = hash < 0 ? GameObject.Find(name)
			: UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name.Substring(0, hash)).Select(t => t.gameObject).ElementAtOrDefault(int.Parse(name.Substring(hash + 1)) - 1);
		Assert.True(go != null && UICamera.Click(go), "Can't tap " + name);
		Engine.RunFrames(frames);
	}

	public static T Screen<T>() where T : class
	{
		// Fails the test when the current screen is of another type.
		return Assert.IsType<T>(ScreensManager.Instance.GetCurrentScreen());
	}
}
