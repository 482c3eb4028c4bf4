// The host's part, as the Unity player does it on a phone: it opens the boot level, creates the boot object with
// EnvComponent and runs frames. The player's touches come from the command line: each argument names an object
// that is tapped once the game has run, e.g. `Collect` (the landing screen's supply collector); `Name#k` taps the k-th
// active object of that name, e.g. `WeaponItemPlate(Clone)#2` (the second plate of a list). Once the taps are done,
// the player leaves the game: it is paused. An argument with "://" is the link that the game was opened with, e.g.
// `ck3://open?screen=weapon&select=store_weapon_assault_rifle`.
using System;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;

public static class Program
{
	const int FRAMES = 600;

	public static int Main(string[] args)
	{
		Engine.levels.AddRange(new[] { LevelLoader.BOOT_LEVEL, LevelLoader.MENU_LEVEL, LevelLoader.GAME_LEVEL });
		Application.LoadLevel(LevelLoader.BOOT_LEVEL);
		new GameObject("Env").AddComponent<EnvComponent>();
		Zenmetor.DeepLinking.OpenWith(args.FirstOrDefault(a => a.Contains("://")));
		Engine.RunFrames(FRAMES);
		ShowScreen();
		foreach (string name in args.Where(a => !a.Contains("://")))
		{
			Console.WriteLine("Tap " + name + ": " + UICamera.Click(Find(name)));
			Engine.RunFrames(FRAMES);
			ShowScreen();
		}
		Console.WriteLine("Pause: the player leaves the game");
		Engine.Pause(true);
		Engine.RunFrames(FRAMES);
		return 0;
	}

	static GameObject Find(string name)
	{
		int hash = name.LastIndexOf('#');
		if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int k))
			return GameObject.Find(name);
		name = name.Substring(0, hash);
		return Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == name).Select(t => t.gameObject).ElementAtOrDefault(k - 1);
	}

	static void ShowScreen()
	{
		ScreensManager screens = ScreensManager.Instance;
		if (screens == null || screens.GetCurrentScreen() == null)
		{
			Console.WriteLine("Level " + Application.loadedLevelName + ", no screen");
		}
		else
		{
			TopBoard top = screens.TopBoard;
			Console.WriteLine("Screen {0}: {1}, SC {2}, HC {3}, TC {4}, energy {5}", screens.GetCurrentScreenName(), top.LvlLabel.label.text,
				top.SoftCurrencyLabel.label.text, top.HardCurrencyLabel.label.text, top.ThirdCurrencyLabel.label.text, top.EnergyTimer.Label.label.text);
			Console.WriteLine("  shows: " + string.Join(", ", Names(screens.GetCurrentScreen().gameObject)));
		}
		foreach (ModalDialogContent dialog in UnityEngine.Object.FindObjectsOfType<ModalDialogContent>().Where(d => d.Parent != null))
			Console.WriteLine("  dialog {0}: {1}", dialog.GetType().Name, string.Join(", ", dialog.GetComponentsInChildren<UILabel>().Select(l => l.text).Where(t => !string.IsNullOrEmpty(t))));
	}

	// The texts of the active labels named "Name" or "Title" (and a list's "NothingAvailable"): what the screen names.
	static string[] Names(GameObject screen)
	{
		return screen.GetComponentsInChildren<UILabel>().Where(l => l.name == "Name" || l.name == "Title" || l.name == "NothingAvailable").Select(l => l.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
	}
}
