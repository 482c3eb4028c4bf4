/*
 * Tests the offline server's answer delay and how terminating an action sequence stops it.
 * StartOfflineEnv resets the engine, shuts down every service listed in Env's private static
 * services list, then starts Play and CGSOffline with the reference data and an initial game state
 * before adding the EnvComponent object.
 */
using System.Collections.Generic;
using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

public class ActionTests
{
	[Fact]
	public void OfflineFindOpponentAnswersAfterOneRealSecondOfFrames()
	{
		CGSOffline cgs = StartOfflineEnv();
		// With the time scale at zero the answer still comes between frame 50 and frame 65, so the
		// delay is not measured in scaled game time.
		Time.timeScale = 0f;
		Cmd_findOpponent.Response response = null;

		cgs.SendCmd_findOpponent(new Cmd_findOpponent.Request.Parameters(), r => response = r);
		Engine.RunFrames(50);
		Assert.Null(response);

		Engine.RunFrames(15);
		Assert.Equal("base_room_set_1", response.duelData.opponentRoomSetId);
		Assert.Equal("base_unit_set_start", response.opponentStats.baseData.UnitSetId);
	}

	[Fact]
	public void TerminatedSequenceRunsNoFurtherStep()
	{
		StartOfflineEnv();
		bool ready = false;
		int calls = 0;
		// Both sequences are built the same way and differ only in what their last step adds, so
		// the final count of 1 rather than 11 shows which one ran.
		GameAction waiting = new ActionSequence(new ActionWait1Frame(), new ActionTrigger(() => ready), new ActionCall(() => calls++));
		GameAction terminated = new ActionSequence(new ActionWait1Frame(), new ActionTrigger(() => ready), new ActionCall(() => calls += 10));
		waiting.Start();
		terminated.Start();

		Engine.RunFrames(3);
		// After three frames both sequences are held at the trigger, because ready is still false.
		terminated.Terminate();
		ready = true;
		// Neither Terminate nor setting ready runs a step by itself; steps only advance when
		// frames run.
		Assert.Equal(0, calls);
		Engine.RunFrames(2);

		Assert.Equal(1, calls);
		Assert.Equal(ActionState.Finished, waiting.actionState);
		Assert.Equal(ActionState.Terminated, terminated.actionState);
	}

	private static CGSOffline StartOfflineEnv()
	{
		Engine.Reset();
		// Loops over a copy, because shutting down a service may change the list, and changing a
		// List during foreach throws.
		foreach (Service service in ((List<Service>)typeof(Env).GetField("services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ToArray())
		{
			Env.ShutdownService(service);
		}
		// Clears the update handlers and flags left by an earlier test so the environment runs
		// from a fresh state.
		Env.OnUpdate = null;
		Env.flags = new FlagsWrapper<EnvFlags>();
		Env.flags.Set(EnvFlags.EnvRunning);
		Env.play = Env.StartupService<Play>();
		Env.cgs = Env.StartupService<CGSOffline>();
		Env.play.AssignReference(ReferenceReader.Read());
		Env.play.CacheAllReferences();
		Env.play.rules = new PlayRules(Env.play.reference, GameStateFactory.CreateInitial(Env.play.reference), Env.play);
		new GameObject("Env").AddComponent<EnvComponent>();
		return (CGSOffline)Env.cgs;
	}
}
