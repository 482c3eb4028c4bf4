using System.Linq;
using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

public class CampaignTests
{
	static void TapPlateOf(string missionId)
	{
		MissionNodePlate plate = UnityEngine.Object.FindObjectsOfType<MissionNodePlate>().First(p => p.CurrentMission != null && p.CurrentMission.id == missionId);
		Assert.True(UICamera.Click(plate.gameObject));
		Engine.RunFrames(60);
	}

	static string Amount(Transform position)
	{
		return position.GetComponentInChildren<RewardPlate>().rewardAmountLabel.label.text;
	}

	[Fact]
	public void MissionPlateOpensTheBriefingWithTheMissionsRewardsAndWeapons()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("7. ButtonCampaign");
		Game.Tap("StoryDialog(Clone)/Continue");
		Game.Tap("ChapterInfoOverlayPlate/Button");
		MissionRef mission = Env.play.reference.Get<MissionRef>("mission_1_1");
		RewardRef reward = Env.play.reference.Get<RewardRef>(mission.reward_id_win);
		TapPlateOf(mission.id);

		var briefing = UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelBriefing>();
		Assert.True(Game.Screen<PVECampaignScreen>().HasSidePanel);
		Assert.Equal(Strings.GetString(mission.lid_name), briefing.MissionDescriptionTitleRegular.label.text);
		Assert.Equal(new[] { reward.xp.ToString(), reward.sc.ToString(), mission.intel.ToString() }, briefing.RewardPlatesPositions.Take(3).Select(Amount));
		Assert.Equal("weapon_pistol", briefing.LeftWeaponParent.GetComponentInChildren<WeaponPlate>().Ref.id);
		Assert.Equal(WeaponType.Sniper, briefing.RightWeaponParent.GetComponentInChildren<WeaponPlateEmpty>().WeaponType);

		// The cached panel opened again in the same visit shows its mission once its animation is over.
		Game.Tap("TopBoard/Back");
		TapPlateOf(mission.id);
		Assert.Equal(Strings.GetString(mission.lid_name), UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelBriefing>()?.MissionDescriptionTitleRegular.label.text);
		Game.StopServices();
	}

	[Fact]
	public void MissionBeyondTheWeaponsPowerAndChapterBeforeItsUnlockShowTheirLockPanels()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("7. ButtonCampaign");
		Game.Tap("StoryDialog(Clone)/Continue");
		Game.Tap("ChapterInfoOverlayPlate/Button");
		TapPlateOf("mission_1_3");
		var weaponLock = UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelWeaponLock>();
		Assert.Equal("15", weaponLock.RequiredPowerLabel.label.text);
		Assert.True(weaponLock.UpgradeButton.activeSelf);
		Assert.Null(UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelBriefing>());

		Game.Tap("TopBoard/Back");
		Game.Tap("ChapterSelectionPlate(Clone)#3");
		PVECampaignScreen map = Game.Screen<PVECampaignScreen>();
		Assert.True(map.ChapterInfoOverlayPlate.IsActive());
		Assert.Equal(Strings.GetString("LID_CHAPTER_3"), map.ChapterInfoOverlayPlate.Title.label.text);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<MissionNodePlate>());
		Game.StopServices();
	}

	// A repeatable mission is locked by its timer once won; buying its set's reset opens its briefing at once.
	[Fact]
	public void WonRepeatableMissionWaitsForItsTimerUnlessTheResetIsBought()
	{
		Game.NewPlayer();
		Game.Start();
		Env.play.rules.StartMission("mission_2_2", Env.serverTime.UtcNow);
		Env.play.rules.FinishMission(true, false, Env.serverTime.UtcNow, "reward_mission_2_2", new System.Collections.Generic.List<StoreItemRef>());
		Game.Tap("7. ButtonCampaign");
		Game.Tap("ChapterSelectionPlate(Clone)#2");
		Game.Tap("ChapterInfoOverlayPlate/Button");
		TapPlateOf("mission_2_2");
		var timer = UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelTimer>();

		Assert.True(UICamera.Click(timer.BuyButtonPlace.GetComponentInChildren<StoreBuyButton>().gameObject));
		Engine.RunFrames(60);
		Assert.Equal(5, Env.play.rules.gameState.Inventory.HardCurrency);
		Assert.False(Env.play.rules.IsMissionLockedByTimer("mission_2_2", Env.serverTime.UtcNow));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CampaignScreenSidePanelBriefing>());
		Game.StopServices();
	}

	// The result dialog of a KillAll challenge reads the GameScene's objective, which is not written: the loss is kept as
	// Play.OnFinishMissionCommandComplete keeps it, and the player comes back to the map, which offers the SVD once.
	[Fact]
	public void LostChallengesOneTimeOfferIsShownOnTheMapUntilThePlayerIsSureToCloseIt()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		Game.Tap("7. ButtonCampaign");
		Game.Tap("StoryDialog(Clone)/Continue");
		Game.Tap("ChapterInfoOverlayPlate/Button", 300);
		Env.play.StartMission("mission_1_3");
		Env.play.rules.FinishMission(false, false, Env.serverTime.UtcNow, "reward_mission_lose", new System.Collections.Generic.List<StoreItemRef>());
		Game.Tap("0. ButtonHome");
		Game.Tap("7. ButtonCampaign", 300);
		OneTimeOfferDialogItem offer = UnityEngine.Object.FindObjectOfType<OneTimeOfferDialogItem>();
		Assert.Equal("store_weapon_sniper_svd", offer?.Plate.Item.id);
		Assert.Equal(Strings.GetString("LID_OTO_SVD_TITLE"), offer.Title.label.text);

		Game.Tap("OneTimeOfferDialogItem(Clone)/Close");
		Assert.Equal("ARE YOU SURE?", UnityEngine.Object.FindObjectOfType<StandardDialog>().Title.label.text);
		Game.Tap("ButtonYes");
		Assert.Null(UnityEngine.Object.FindObjectOfType<ModalDialogContent>());
		Game.Tap("0. ButtonHome");
		Game.Tap("7. ButtonCampaign", 300);
		Assert.Null(UnityEngine.Object.FindObjectOfType<OneTimeOfferDialogItem>());
		Game.StopServices();
	}

	// The mission's scenes are not written: the level stops after asking for the first one (its nav mesh).
	[Fact]
	public void PlayOnTheBriefingShowsTheGameplayLoadingScreenAndAsksForTheMissionsFirstScene()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("7. ButtonCampaign");
		Game.Tap("StoryDialog(Clone)/Continue");
		Game.Tap("ChapterInfoOverlayPlate/Button");
		TapPlateOf("mission_1_1");
		Engine.rethrowExceptions = false;
		Game.Tap("ButtonFight", 120);

		Assert.Equal("mission_1_1", Env.play.rules.gameState.ActiveMissionID);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameplayLoadingScreen>());
		Assert.NotNull(Level.Instance);
		Assert.Equal("downtown", Application.loadedLevelName);
		Game.StopServices();
	}

	// The mission's hands fade out in the scope, also after their object was disabled and enabled again.
	[Fact]
	public void HandsFadeOutWhenTheHUDZoomsAfterTheirObjectWasReenabled()
	{
		Game.NewPlayer();
		Game.Start();
		var hands = new GameObject("Hands").AddComponent<PlayerHandsTransparencyController>();
		hands.gameObject.SetActive(false);
		hands.gameObject.SetActive(true);
		Engine.RunFrames(30);
		Assert.Equal(1f, hands.Alpha);

		GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
		Engine.RunFrames(30);
		Assert.Equal(0f, hands.Alpha);
		Game.StopServices();
	}

	// Play.FinishMission reads the objective of the GameScene, which is not written: the test sends the offline server's
	// finishMission itself and hands its answer to Play.OnFinishMissionCommandComplete, as FinishMission does.
	[Fact]
	public void FinishedMissionsRewardsAreAppliedAndSaved()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		Env.play.StartMission("mission_1_1");
		Engine.RunFrames(10);
		MethodInfo onComplete = typeof(Play).GetMethod("OnFinishMissionCommandComplete", BindingFlags.NonPublic | BindingFlags.Instance);
		Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters { result = new MissionResult { win = true } },
			response => { response.win = true; onComplete.Invoke(Env.play, new object[] { response, false, 0f }); });
		Engine.RunFrames(60);
		Assert.Equal(Strings.GetString("LID_VICTORY"), Assert.Single(UnityEngine.Object.FindObjectsOfType<ResultDialog>()).Title.label.text);
		Game.Tap("ResultDialog(Clone)/Claim");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelUpDialog>());
		Game.Tap("LevelUpDialog(Clone)/Continue");
		Assert.Null(UnityEngine.Object.FindObjectOfType<ModalDialogContent>());

		// 1000 SC + 300 for the mission + 500 for level 2; 10 HC + 5 for level 2
		GameState saved = ((CGSOffline)Env.cgs).LoadOfflineGame();
		foreach (GameState state in new[] { Env.play.rules.gameState, saved })
		{
			Assert.Equal(1800, state.Inventory.SoftCurrency);
			Assert.Equal(15, state.Inventory.HardCurrency);
			Assert.Equal(500, state.PlayerData.Experience);
			Assert.Contains(state.PlayerData.CompletedMissions_02, m => m.Id == "mission_1_1");
		}
		Assert.Equal(2, Env.play.rules.GetPlayerLevel());
		Game.StopServices();
	}
}
