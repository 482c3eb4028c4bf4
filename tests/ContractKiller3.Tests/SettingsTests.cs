using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.SoundManager;

public class SettingsTests
{
	[Fact]
	public void SettingsChosenOnTheSettingsScreenAreKeptOnTheNextStart()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("Settings");
		Game.Screen<SettingsScreen>();
		Game.Tap("Sound/Off");
		Game.Tap("Music/Off");
		Game.Tap("Sensitivity/High");
		Assert.Equal(0f, SoundManager.Instance.VolumeSounds);

		Game.Start();
		GameSettingsData settings = Env.play.rules.gameState.gameSettingsData;
		Assert.False(settings.SoundsEnabled);
		Assert.False(settings.MusicEnabled);
		Assert.Equal(2, settings.SensivityLevel);
		Assert.Equal(0f, SoundManager.Instance.VolumeSounds);
		Assert.Equal(0f, SoundManager.Instance.VolumeMusic);
		Game.Tap("Settings");
		Assert.Equal(1f, GameObject.Find("Sensitivity/High/Selected").GetComponent<UISprite>().alpha);
		Assert.Equal(0f, GameObject.Find("Sensitivity/Medium/Selected").GetComponent<UISprite>().alpha);
		Game.StopServices();
	}
}
