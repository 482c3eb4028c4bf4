/*
 * Tests engine-driven helpers: DelayedCall counting frames and seconds, MovementButton reappearing
 * through Invoke while inactive, and achievement progress stored in PlayerPrefs surviving
 * Engine.Reset.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

public class EngineTests
{
	[Fact]
	public void DelayedCallWaitsFramesAndSecondsInItsCoroutineThenDestroysItself()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		int afterFrames = 0, afterSeconds = 0;
		// Three frames: nothing has run after two frames, and the call runs on the third.
		DelayedCall.ExecuteAfterFrames(() => afterFrames++, 3);
		DelayedCall.ExecuteAfterSeconds(() => afterSeconds++, 0.5f);

		Engine.RunFrames(2);
		Assert.Equal(0, afterFrames);
		Engine.RunFrame();
		Assert.Equal(1, afterFrames);
		// The one DelayedCall left is the one that waits half a second.
		Assert.Single(Object.FindObjectsOfType<DelayedCall>());

		Engine.RunFrames(20);
		// Half a second ends between frame 23 and frame 33 of the run, when the object also
		// destroys itself.
		Assert.Equal(0, afterSeconds);
		Engine.RunFrames(10);
		Assert.Equal(1, afterSeconds);
		Assert.Empty(Object.FindObjectsOfType<DelayedCall>());
	}

	[Fact]
	public void MovementButtonReappearsThroughInvokeWhileItsObjectIsInactive()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		Env.tutorial = null;
		var button = new GameObject("MoveForward").AddComponent<MovementButton>();
		var node = new GameObject("Node").AddComponent<PlayerNode>();

		button.SetNode(null);
		Assert.False(button.gameObject.activeSelf);
		button.SetNode(node);
		Engine.RunFrames(20);
		// After SetNode the button stays hidden for at least 20 frames and is shown by frame 35.
		Assert.False(button.gameObject.activeSelf);
		Engine.RunFrames(15);
		Assert.True(button.gameObject.activeSelf);
	}

	[Fact]
	public void AchievementProgressKeptInPlayerPrefsOutlivesAnEngineReset()
	{
		Engine.Reset();
		// Clears progress left by earlier tests.
		new AchievementsModel_PlayerPrefs().Reset();
		var model = new AchievementsModel_PlayerPrefs();
		model.Store(AchievementRef.Type.WinPVP, "2");
		// Stores add up: 2 + 3 = 5, and 5 of "10" gives the 50 percent checked below.
		model.Store(AchievementRef.Type.WinPVP, "3");

		Engine.Reset();
		AchievementProgress progress = new AchievementsModel_PlayerPrefs().GetProgress(AchievementRef.Type.WinPVP);
		Assert.IsType<AchievementProgress_Countable>(progress);
		Assert.Equal(50f, progress.GetPercentage("10"));
		// A type never stored has no progress.
		Assert.Null(new AchievementsModel_PlayerPrefs().GetProgress(AchievementRef.Type.KillWithHeadshot));
	}
}
