using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

public class StorageTests
{
	[Fact]
	public void OfflineProgressIsSavedToAFileAndReadBackByTheNextSession()
	{
		StartOffline();
		File.Delete(StorageManager.GetPath("offline_progress.json"));
		Env.play.AssignGameState(((CGSOffline)Env.cgs).LoadOfflineGame());
		bool renamed = false;

		Env.play.ChangeNickname("Agent 47", r => renamed = true);
		for (int frame = 0; frame < 120 && !renamed; frame++)
		{
			Engine.RunFrame();
			Env.Update();
		}

		Assert.True(File.Exists(StorageManager.GetPath("offline_progress.json")));
		StartOffline();
		Cmd_startSession.Response session = null;
		Env.cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), r => session = r);
		Assert.Equal("Agent 47", session.data.nickname);
		Assert.True(session.data.nicknameChanged);
	}

	static void StartOffline()
	{
		Engine.Reset();
		((List<Service>)typeof(Env).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Env.OnUpdate = null;
		Env.flags = new FlagsWrapper<EnvFlags>();
		Env.flags.Set(EnvFlags.EnvRunning);
		Env.flags.Set(EnvFlags.UsesOfflineProxy);
		Env.flags.Set(EnvFlags.SkipDCP);
		Zenmetor.SoundManager.SoundManager.Init();
		Env.play = Env.StartupService<Play>();
		Env.cgs = Env.StartupService<CGSOffline>();
		Env.play.AssignReference(ReferenceReader.Read());
		Env.play.CacheAllReferences();
	}
}
