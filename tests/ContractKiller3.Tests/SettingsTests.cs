/*
 * Drives the whole game through taps to test settings persistence, VIP event rewards, notification
 * scheduling, deep links, the limited time offer and the rate-me dialog. Each test starts a new
 * player, taps UI objects found by name and runs frames, and usually calls Game.Start a second
 * time to check that its state was saved and reloaded. Each test ends with Game.StopServices.
 * WinAfterTheScenes records a won mission through the rules and the static data, then returns to
 * the campaign map, so the rate-me flow runs without a mission scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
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
		// Turning sounds off drops the sound manager's volume to zero at once, before any restart.
		Game.Tap("Sound/Off");
		Game.Tap("Music/Off");
		Game.Tap("Sensitivity/High");
		Assert.Equal(0f, SoundManager.Instance.VolumeSounds);

		// Starting again reloads the save, so the settings checked below must come from the saved
		// game state.
		Game.Start();
		GameSettingsData settings = Env.play.rules.gameState.gameSettingsData;
		Assert.False(settings.SoundsEnabled);
		Assert.False(settings.MusicEnabled);
		// High sensitivity is stored as level 2.
		Assert.Equal(2, settings.SensivityLevel);
		Assert.Equal(0f, SoundManager.Instance.VolumeSounds);
		Assert.Equal(0f, SoundManager.Instance.VolumeMusic);
		Game.Tap("Settings");
		// The chosen sensitivity's selected mark is shown with alpha 1, and the others are hidden
		// with alpha 0.
		Assert.Equal(1f, GameObject.Find("Sensitivity/High/Selected").GetComponent<UISprite>().alpha);
		Assert.Equal(0f, GameObject.Find("Sensitivity/Medium/Selected").GetComponent<UISprite>().alpha);
		Game.StopServices();
	}

	[Fact]
	public void VIPEventRewardLevelIsClaimedOnceItsHardCurrencyIsSpent()
	{
		Game.NewPlayer();
		TopBoard top = Game.Start();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<VIPEventStartedDialog>());
		Game.Tap("ViewEvent");
		VIPEventScreen screen = Game.Screen<VIPEventScreen>();
		// The player starts with 10 hard currency and lacks 10 for the first reward level, so
		// spending all of it reaches that level.
		Assert.Equal("(10", screen.Lack.label.text);

		Game.Tap("1. ButtonStore");
		Game.Tap("SniperRifles");
		Game.Tap("WeaponItemPlate(Clone)#2");
		// Buying the second sniper rifle leaves 5 hard currency, which is not yet enough to reach
		// the level, so no reward dialog appears.
		Game.Tap("StoreButtonBuy(Clone)", 120);
		Assert.Equal("5", top.HardCurrencyLabel.label.text);
		Assert.Null(UnityEngine.Object.FindObjectOfType<VIPEventRewardDialog>());
		Game.Tap("TopBoard/Back");
		Game.Tap("EquipmentPlate");
		// Spending the last 5 hard currency on the heavy armor completes the level and opens the
		// reward dialog.
		Assert.True(UICamera.Click(Array.Find(UnityEngine.Object.FindObjectsOfType<BigItemPlate>(), p => p.Item.id == "store_armor_heavy").BuyButton.gameObject));
		Engine.RunFrames(120);
		Assert.Equal("0", top.HardCurrencyLabel.label.text);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<VIPEventRewardDialog>());
		Game.Tap("Claim");
		Assert.Null(UnityEngine.Object.FindObjectOfType<VIPEventRewardDialog>());
		InventoryData inventory = Env.play.rules.gameState.Inventory;
		Assert.True(inventory.HasWeapon("weapon_vip_scar"));
		// Claiming grants the level's weapon and 5 craft parts, which open their own dialog; the
		// golden AK is not granted.
		Assert.Equal(5, inventory.GetCountableItemCount("part_m4a1"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CraftPartRewardDialog>());
		Assert.False(inventory.HasWeapon("weapon_vip_golden_ak"));
		Assert.Empty(Env.play.rules.gameState.PlayerData.PendingVIPEventRewards);

		// The level's last reward, a weapon, is shown on its own plate; claiming it announces the next level.
		Game.Tap("ButtonClaim");
		// The 8 added hard currency are spent on a full energy recharger, and claiming then grants
		// the plasma cannon and announces VIP level 2.
		Env.play.rules.AddCurrency(8, CountableItem.Type.hc, CurrencySource.CHEAT, false);
		Game.Tap("TopBoard/Energy");
		Game.Tap("FullEnergyRecharger/ButtonBuy", 120);
		Game.Tap("Claim");
		Assert.True(inventory.HasWeapon("weapon_energy_plasma"));
		Assert.Equal("VIP LEVEL 2", UnityEngine.Object.FindObjectOfType<VIPEventNewLevelDialog>().Title.label.text);
		Game.Tap("VIPEventNewLevelDialog(Clone)/ViewEvent");
		Game.Tap("VIPEventWeaponRewardPlate(Clone)/Details");
		Assert.Equal("PLASMA CANNON", UnityEngine.Object.FindObjectOfType<VIPEventWeaponDetailsDialog>().Name.label.text);

		Game.Start();
		Game.Tap("6. ButtonVIP");
		// After a restart, 2 are still lacking for the next level, so both the spending and the
		// claimed weapon were saved.
		Assert.Equal("(2", Game.Screen<VIPEventScreen>().Lack.label.text);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_vip_scar"));
		Game.StopServices();
	}

	[Fact]
	public void NotificationsTurnedOnAreScheduledOnPauseOnceAndClearedOnResume()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("Settings");
		Game.Tap("Notifications/On");
		// Pausing schedules 5 notifications, pausing again adds no duplicates, and resuming clears
		// them all.
		Engine.Pause(true);
		Assert.Equal(5, ANotificationManager.scheduled.Count);
		Assert.Contains("THE STREETS ARE UNSAFE. THE CITY NEEDS YOU, AGENT.", ANotificationManager.scheduled);
		Engine.Pause(true);
		Assert.Equal(5, ANotificationManager.scheduled.Count);
		Engine.Pause(false);
		Assert.Empty(ANotificationManager.scheduled);
		Game.StopServices();
	}

	[Fact]
	public void GameOpenedFromAWeaponLinkShowsThatWeaponInTheStoreAndALinkToNoRowIsRefused()
	{
		Game.NewPlayer();
		// The game boots from a link that selects one store weapon; it opens the store on that
		// weapon, and the link is then consumed, so GetURL returns null.
		Zenmetor.DeepLinking.OpenWith("ck3://open?screen=weapon&select=store_weapon_sniper_m82");
		Game.Boot();
		Engine.RunFrames(120);
		Game.Screen<StoreScreen>();
		Assert.Equal("M82 BARRETT", UnityEngine.Object.FindObjectOfType<StoreScreenContentWeapon>().ItemName.label.text);
		Assert.Null(Zenmetor.DeepLinking.GetURL());

		// A link to an id that the reference does not hold is logged and refused: the game stays where it is.
		Engine.rethrowExceptions = true;
		// With exceptions rethrown, the refused link must be handled without throwing inside a
		// frame.
		Zenmetor.DeepLinking.OpenWith("ck3://open?screen=campaign&select=chapter_9");
		Engine.RunFrames(60);
		Game.Screen<StoreScreen>();

		// A parameter without a value is skipped.
		Zenmetor.DeepLinking.OpenWith("ck3://open?screen=campaign&select=chapter_1&promo");
		// The rest of that link still opens the campaign screen.
		Engine.RunFrames(60);
		Game.Screen<PVECampaignScreen>();
		Game.StopServices();
	}

	[Fact]
	public void LimitedTimeOfferOfTheSecondLevelIsAnnouncedOnceAndOpensFromTheLandingScreensPlate()
	{
		Game.NewPlayer();
		Game.Start();
		Assert.False(Game.Screen<LandingScreen>().LTOPlate.gameObject.activeSelf);
		DateTime now = Env.serverTime.UtcNow;
		// Adding exactly level 2's experience threshold raises the player to level 2, and the
		// offer tied to that level becomes available.
		Env.play.rules.AddExperience(Env.play.reference.Get<PlayerLevelRef>("player_level_2").level_experience, now);
		Assert.Equal(2, Env.play.rules.GetPlayerLevel());
		Game.Tap("1. ButtonStore");
		// The first return home announces the offer in its own dialog.
		Game.Tap("0. ButtonHome");
		LimitedTimeOfferDialog dialog = UnityEngine.Object.FindObjectOfType<LimitedTimeOfferDialog>();
		Assert.Equal("LIMITED TIME OFFER", dialog.Title.label.text);
		Assert.Equal("SNIPER PACK", dialog.Pack1Container.GetComponentInChildren<ItemPackContentPlate>().NameLabel.label.text);
		Game.Tap("LimitedTimeOfferDialog(Clone)/Close");
		Assert.Null(UnityEngine.Object.FindObjectOfType<LimitedTimeOfferDialog>());

		Game.Tap("1. ButtonStore");
		// A second return home does not announce it again; the landing screen's plate opens the
		// dialog instead.
		Game.Tap("0. ButtonHome");
		Assert.Null(UnityEngine.Object.FindObjectOfType<LimitedTimeOfferDialog>());
		Game.Tap("LimitedTimeOffer");
		// The offer has only just started, so between 47 and 48 hours remain.
		Assert.StartsWith("TIME LEFT: 47:59:", UnityEngine.Object.FindObjectOfType<LimitedTimeOfferDialog>().TimeLeft.label.text);
		Game.StopServices();
	}

	[Fact]
	public void RateMeFollowsAWonMissionThatTriggersItUntilThePlayerRates()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent");
		Game.Tap("7. ButtonCampaign");
		Game.Tap("StoryDialog(Clone)/Continue");
		Game.Tap("ChapterInfoOverlayPlate/Button", 300);
		// The won mission brings up the rate-me dialog on return to the map, and rating it marks
		// the game state.
		WinAfterTheScenes("mission_1_2");
		Game.Tap("Rate");
		Assert.True(Env.play.rules.gameState.RatedOrDenied);

		// Once the player has rated, a second win no longer shows the dialog.
		WinAfterTheScenes("mission_1_2");
		Assert.Null(UnityEngine.Object.FindObjectOfType<RateMeDialog>());
		Game.StopServices();
	}

	// What Play.FinishMission keeps of a won mission before its scenes' part, then the map as the player comes back to it.
	static void WinAfterTheScenes(string missionId)
	{
		DateTime now = Env.serverTime.UtcNow;
		Env.play.rules.StartMission(missionId, now);
		Env.play.rules.FinishMission(true, false, now, null, new List<StoreItemRef>());
		Env.staticData.LastMissionCompleted = true;
		// RateMeShowed is cleared, so only the saved rating can keep the dialog away.
		Env.staticData.RateMeShowed = false;
		Game.Tap("0. ButtonHome");
		// The campaign tap runs 300 frames so the map can load and any dialog can appear.
		Game.Tap("7. ButtonCampaign", 300);
	}
}
