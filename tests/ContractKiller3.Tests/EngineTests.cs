using Services;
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
		DelayedCall.ExecuteAfterFrames(() => afterFrames++, 3);
		DelayedCall.ExecuteAfterSeconds(() => afterSeconds++, 0.5f);

		Engine.RunFrames(2);
		Assert.Equal(0, afterFrames);
		Engine.RunFrame();
		Assert.Equal(1, afterFrames);
		Assert.Single(Object.FindObjectsOfType<DelayedCall>());

		Engine.RunFrames(20);
		Assert.Equal(0, afterSeconds);
		Engine.RunFrames(10);
		Assert.Equal(1, afterSeconds);
		Assert.Empty(Object.FindObjectsOfType<DelayedCall>());
	}

	[Fact]
	public void InstantiatedRigLooksAtItsOwnTargetInUpdateUntilDestroyed()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		var rig = new GameObject("Rig");
		var eye = new GameObject("Eye").AddComponent<LookAtTarget>();
		var dot = new GameObject("Dot").transform;
		eye.transform.SetParent(rig.transform);
		dot.SetParent(rig.transform);
		dot.localPosition = new Vector3(10, 0, 0);
		eye.Target = dot;

		var copy = (GameObject)Object.Instantiate(rig);
		var copyEye = copy.transform.Find("Eye").GetComponent<LookAtTarget>();
		Assert.Same(copy.transform.Find("Dot"), copyEye.Target);
		copyEye.Target.localPosition = new Vector3(0, 0, -10);
		Engine.RunFrame();
		Assert.Equal(1f, eye.transform.forward.x, 3);
		Assert.Equal(-1f, copyEye.transform.forward.z, 3);

		Object.Destroy(copy);
		Engine.RunFrame();
		Assert.True(copy == null);
		Assert.True(copyEye == null);
		Assert.False(rig == null);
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
		Assert.False(button.gameObject.activeSelf);
		Engine.RunFrames(15);
		Assert.True(button.gameObject.activeSelf);
	}

	[Fact]
	public void GamePropertiesAndQualitySettingsLoadFromResourcesAndSurviveALevelLoad()
	{
		Engine.Reset();
		Engine.rethrowExceptions = true;
		Engine.levels.AddRange(new[] { LevelLoader.BOOT_LEVEL, LevelLoader.GAME_LEVEL });
		GameProperties props = GameProperties.Load();
		Assert.NotNull(props);
		Assert.False(props.Online);

		var service = new QualitySettingsService();
		service.StartUp();
		var other = new GameObject("LevelObject");
		Assert.Equal(GraphicsQuality.Quality.High, service.Quality.quality);
		Assert.NotSame(Resources.Load("Utils/Prefabs/QualitySettings"), service.Quality.gameObject);

		Application.LoadLevel(LevelLoader.GAME_LEVEL);
		Engine.RunFrame();
		Assert.Equal(LevelLoader.GAME_LEVEL, Application.loadedLevelName);
		Assert.True(other == null);
		Assert.False(service.Quality == null);
	}

	[Fact]
	public void AchievementProgressKeptInPlayerPrefsOutlivesAnEngineReset()
	{
		Engine.Reset();
		new AchievementsModel_PlayerPrefs().Reset();
		var model = new AchievementsModel_PlayerPrefs();
		model.Store(AchievementRef.Type.WinPVP, "2");
		model.Store(AchievementRef.Type.WinPVP, "3");

		Engine.Reset();
		AchievementProgress progress = new AchievementsModel_PlayerPrefs().GetProgress(AchievementRef.Type.WinPVP);
		Assert.IsType<AchievementProgress_Countable>(progress);
		Assert.Equal(50f, progress.GetPercentage("10"));
		Assert.Null(new AchievementsModel_PlayerPrefs().GetProgress(AchievementRef.Type.KillWithHeadshot));
	}
}
