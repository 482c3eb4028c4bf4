/*
 * Tests starting the game. An offline start shows a new player's values, and the next start
 * reloads the save; the bottom board's tabs switch screens; online starts use game properties with
 * Online set. StartOnline rewrites the properties asset to online and runs the given start. It
 * restores the offline asset and stops services in its finally block, even if the start throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

public class StartTests
{
	[Fact]
	public void StartShowsTheLandingScreenAndTheNextStartLoadsTheSave()
	{
		// Deleting the offline save makes this start a fresh player.
		File.Delete(StorageManager.GetPath("offline_progress.json"));
		TopBoard top = Game.Start();
		// The labels are, in order, level, soft currency, hard currency and third currency.
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "0" }, Labels(top));
		Assert.Equal("CONTRACT KILLER 3", top.Title.label.text);
		Env.play.rules.StartMission("mission_2_2", Env.serverTime.UtcNow);
		Env.play.rules.FinishMission(true, false, Env.serverTime.UtcNow, null, new List<StoreItemRef>());

		// Tapping Collect raises third currency to 20, and the next start must show that value
		// loaded from the save.
		Assert.True(UICamera.Click(GameObject.Find("Collect")));
		Engine.RunFrames(300);
		Assert.Equal("20", top.ThirdCurrencyLabel.label.text);

		top = Game.Start();
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "20" }, Labels(top));
		Assert.True(Env.play.rules.IsMissionLockedByTimer("mission_2_2", Env.serverTime.UtcNow)); // a won repeatable mission's time is kept
		Game.StopServices();
	}

	[Fact]
	public void BottomBoardTabsSwitchTheScreens()
	{
		Game.NewPlayer();
		Game.Start();
		foreach ((string tab, Type screen) in new[] { ("1. ButtonStore", typeof(StoreCategoriesScreen)), ("7. ButtonCampaign", typeof(PVECampaignScreen)),
			("3. ButtonBaseManagment", typeof(Zenmetor.ContractKiller3.GUI.BaseCategoriesScreen)), ("0. ButtonHome", typeof(LandingScreen)) })
		{
			Assert.True(UICamera.Click(GameObject.Find(tab)));
			Engine.RunFrames(60);
			Assert.IsType(screen, ScreensManager.Instance.GetCurrentScreen());
			if (tab == "7. ButtonCampaign")
			{
				// After 60 frames the campaign map must have finished reorganising.
				Assert.False(((PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen()).IsReorganizing);
			}
		}
		Game.StopServices();
	}

	[Fact]
	public void OnlineStartShowsTheLandingScreenWithTheServersState()
	{
		TopBoard top = StartOnline(() => Game.Start());
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "0" }, Labels(top));
		Assert.True(Env.props.Online);
	}

	[Fact]
	public void OnlineStartWithoutTheEnvironmentOffersARestart()
	{
		// Hiding the environment config makes the online boot fail, and the finally block moves
		// the file back so other tests still find it.
		string environment = Path.Combine(AppContext.BaseDirectory, "ContentServer", "Content", "contractkiller3-stage", "contractkiller3", "ios", "editor", "dev", "Environment.config");
		File.Move(environment, environment + ".off");
		try
		{
			NetworkErrorDialog dialog = StartOnline(() =>
			{
				Game.Boot();
				return UnityEngine.Object.FindObjectOfType<NetworkErrorDialog>();
			});
			// Only a restart is offered, and no screens manager exists because the game never got
			// past boot.
			Assert.True(dialog.RestartButton.activeSelf);
			Assert.False(dialog.RetryButton.activeSelf);
			Assert.Null(ScreensManager.Instance);
		}
		finally
		{
			File.Move(environment + ".off", environment);
		}
	}

	static T StartOnline<T>(Func<T> start)
	{
		string asset = Path.Combine(Resources.root, "Config", "GameProperties.asset");
		string offline = File.ReadAllText(asset);
		try
		{
			// The replacement only takes effect if the asset holds exactly this text.
			File.WriteAllText(asset, offline.Replace("\"Online\": false", "\"Online\": true"));
			return start();
		}
		finally
		{
			File.WriteAllText(asset, offline);
			Game.StopServices();
		}
	}

	static string[] Labels(TopBoard top)
	{
		return new[] { top.LvlLabel.label.text, top.SoftCurrencyLabel.label.text, top.HardCurrencyLabel.label.text, top.ThirdCurrencyLabel.label.text };
	}
}
