/*
 * Checks that a CGS command whose first answer is an error is sent again, and that the second
 * answer reaches the caller. The Telbeto server's swappable handler supplies the error.
 * StartOnline rebuilds the static Env services, and RunUntil pumps frames until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Services;
using TelbetoServer;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

public class TelbetoTests
{
	[Fact]
	public void AFailedAnswerIsResentAndTheSecondAnswerHandled()
	{
		StartOnline();
		int asked = 0;
		// The handler counts the call and removes itself before answering, so only the first
		// request gets the error and the resend goes to the server's normal handling.
		TelbetoGameServer.Instance.cgsHandler = (player, body) =>
		{
			asked++;
			TelbetoGameServer.Instance.cgsHandler = null;
			return ServerAnswer.Error("UNKNOWN_ERROR", "busy");
		};
		Cmd_changeNickname.Response answer = null;

		Env.cgs.SendCmd_changeNickname(new Cmd_changeNickname.Request.Parameters { nickname = "QWdlbnQ=" }, r => answer = r);
		RunUntil(() => answer != null);

		// One handler call together with an OK result shows the answer came from the resent
		// request.
		Assert.Equal(1, asked);
		Assert.Equal(Cmd_changeNickname.Response.Code.OK, answer.result);
	}

	static void StartOnline()
	{
		Engine.Reset();
		((List<Service>)typeof(Env).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		Env.OnUpdate = null;
		Env.flags = new FlagsWrapper<EnvFlags>();
		Env.ids = new IDs { cgsCode = "ck3-cgs", gameCode = "ck3" };
		Env.props = ScriptableObject.CreateInstance<GameProperties>();
		Env.props.Online = true;
		TelbetoGameServer.Instance.cgsHandler = null;

		Env.flags.Set(EnvFlags.EnvRunning);
		Env.networkWatchdog = Env.StartupService<NetworkWatchdog>();
		Env.netflow = Env.StartupService<Netflow>();
		Env.telbeto = Env.StartupService<TelbeTo>();
		Env.cgs = Env.StartupService<CGS>();
		Env.realTime = Env.StartupService<Services.RealTime>();
		Env.serverTime = Env.StartupService<ServerTime>();
		Env.telbeto.Initialize(Env.ids.cgsCode, Env.ids.gameCode, TelbeToConfig.GetEdgeDistributorUrl());
		Env.telbeto.Connect();
		Env.netflow.DisableExceptionsHandling();	// as during a mission: no modal dialogs
	}

	static void RunUntil(Func<bool> done)
	{
		// Stops after 600 frames; the final assert then fails the test instead of looping forever.
		for (int frame = 0; frame < 600 && !done(); frame++)
		{
			Engine.RunFrame();
			Env.Update();
		}
		Assert.True(done());
	}
}
