// The host's part, as the Unity player does it on a phone: it opens the boot level, creates the boot object
// with EnvComponent and runs frames.
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		Engine.levels.AddRange(new[] { LevelLoader.BOOT_LEVEL, LevelLoader.MENU_LEVEL, LevelLoader.GAME_LEVEL });
		Application.LoadLevel(LevelLoader.BOOT_LEVEL);
		new GameObject("Env").AddComponent<EnvComponent>();
		for (int i = 0; i < frames; i++)
		{
			Engine.RunFrame();
		}
		Console.WriteLine("Ran " + frames + " frames; level: " + Application.loadedLevelName);
		return 0;
	}
}
