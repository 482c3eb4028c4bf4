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
		File.Delete(StorageManager.GetPath("offline_progress.json"));
		TopBoard top = Game.Start();
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "0" }, Labels(top));

		Assert.True(UICamera.Click(GameObject.Find("Collect")));
		Engine.RunFrames(300);
		Assert.Equal("20", top.ThirdCurrencyLabel.label.text);

		top = Game.Start();
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "20" }, Labels(top));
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
				Assert.False(((PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen()).IsReorganizing);
			}
		}
		Game.StopServices();
	}

	[Fact]
	public void StoreSellsAWeaponForSoftCurrencyAndTheNextStartLoadsIt()
	{
		Game.NewPlayer();
		TopBoard top = Game.Start();
		StoreItemRef rifle = Env.play.reference.Get<StoreItemRef>("store_weapon_assault_rifle");
		Assert.True(UICamera.Click(GameObject.Find("1. ButtonStore")));
		Engine.RunFrames(60);
		Assert.True(UICamera.Click(GameObject.Find("AssaultRifles")));
		Engine.RunFrames(60);
		Assert.IsType<StoreScreen>(ScreensManager.Instance.GetCurrentScreen());
		WeaponItemPlate plate = Array.Find(UnityEngine.Object.FindObjectsOfType<WeaponItemPlate>(), p => p.Item == rifle);
		Assert.True(UICamera.Click(plate.gameObject));
		Engine.RunFrames(10);
		Assert.False(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));

		Assert.True(UICamera.Click(GameObject.Find("StoreButtonBuy(Clone)")));
		Engine.RunFrames(60);
		Assert.Equal(1000 - rifle.price_SC, Env.play.rules.SoftCurrency);
		Assert.Equal("500", top.SoftCurrencyLabel.label.text);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));
		Assert.True(plate.Equipped.activeSelf);

		Game.Start();
		Assert.Equal(500, Env.play.rules.SoftCurrency);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));
		Game.StopServices();
	}

	[Fact]
	public void OnlineStartShowsTheLandingScreenWithTheServersState()
	{
		TopBoard top = StartOnline(() => Game.Start());
		Assert.Equal(new[] { "LVL 1", "1,000", "10", "0" }, Labels(top));
		Assert.True(Env.props.Online);
		Assert.Equal("A", Env.ab_group);
		Assert.Equal("telbeto-stand-in", Env.ids.cgsBuildTag);
	}

	[Fact]
	public void OnlineStartWithoutTheEnvironmentOffersARestart()
	{
		string environment = Path.Combine(AppContext.BaseDirectory, "ContentServer", "Content", "contractkiller3-stage", "contractkiller3", "ios", "editor", "dev", "Environment.config");
		File.Move(environment, environment + ".off");
		try
		{
			NetworkErrorDialog dialog = StartOnline(() =>
			{
				Game.Boot();
				return UnityEngine.Object.FindObjectOfType<NetworkErrorDialog>();
			});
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
