using System.Reflection;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

public class PVPTests
{
	/// <summary>
	/// The waits let each dialog and answer arrive before the next tap.
	/// </summary>
	static void FindOpponent()
	{
		Game.Tap("5. ButtonPVP");
		Game.Tap("ButtonOk", 120);
		Game.Tap("FindMatch", 300);
	}

	// The duel's scenes are not written: attacking stops after asking for the first one (the base's nav mesh).
	[Fact]
	public void FindingOpponentsSpendsTheRisingFindPriceAndAttackingSpendsEnergy()
	{
		Game.NewPlayer();
		TopBoard top = Game.Start();
		// Prices come from the player's level row, so the test follows the reference. With prices
		// of 15, 30 and 45, two finds would leave 1000 - 15 - 30 = 955.
		int[] prices = Env.play.rules.GetPlayerLevelRef().pvp_find_prices_int.ToArray();
		FindOpponent();
		PVPMatchupScreen matchup = Game.Screen<PVPMatchupScreen>();
		// A new player starts with 1000 soft currency.
		Assert.Equal(1000 - prices[0], Env.play.rules.SoftCurrency);
		Assert.Equal("trololosha", matchup.EnemyName.label.text);
		// The find-new-target button already shows the price of the second find.
		Assert.Equal(prices[1].ToString(), matchup.FindNewTargetButton.CurrencyAmountLabel.label.text);

		Game.Tap("FindNext", 300);
		Assert.Equal(1000 - prices[0] - prices[1], Env.play.rules.SoftCurrency);
		// "n0" adds group separators, as in the top board's "1,000".
		Assert.Equal((1000 - prices[0] - prices[1]).ToString("n0"), top.SoftCurrencyLabel.label.text);
		Assert.Equal(prices[2], Env.play.rules.GetPvpFindPrice());

		// Attack goes on to scenes that are not written, so their exceptions are logged instead of
		// failing the test.
		Engine.rethrowExceptions = false;
		Game.Tap("Attack", 300);
		Assert.Equal(Env.play.rules.GetMaxEnergy() - 1, Env.play.rules.GetEnergy());
		Assert.Equal("base_01", Application.loadedLevelName);

		// The restart reloads the save, so the spent currency and energy must have been stored.
		Game.Start();
		Assert.Equal(1000 - prices[0] - prices[1], Env.play.rules.SoftCurrency);
		Assert.Equal(Env.play.rules.GetMaxEnergy() - 1, Env.play.rules.GetEnergy());
		Game.StopServices();
	}

	// Play.FinishDuel reads the objective of the GameScene, which is not written: once the duel has started as Attack
	// starts it, the test sends the offline server's finishDuel itself and hands its answer to
	// Play.OnFinishDuelCommandComplete, as FinishDuel does.
	[Fact]
	public void FinishedDuelsResultIsAppliedAndSaved()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		FindOpponent();
		bool started = false;
		Env.play.StartDuel(null, false, () => started = true);
		// Gives the duel time to start and call back.
		Engine.RunFrames(300);
		Assert.True(started);
		// The method is private and has to be reached by reflection. The argument array must match
		// its parameters.
		MethodInfo onComplete = typeof(Play).GetMethod("OnFinishDuelCommandComplete", BindingFlags.NonPublic | BindingFlags.Instance);
		Env.cgs.SendCmd_finishDuel(new Cmd_finishDuel.Request.Parameters { result = new MissionResult { win = true } },
			response => onComplete.Invoke(Env.play, new object[] { response, false, 0f }));
		Engine.RunFrames(300);
		ResultDialog result = Assert.Single(Object.FindObjectsOfType<ResultDialog>());
		// The first two plates match the 20 third currency and 10 experience checked below.
		Assert.Equal(new[] { "20", "10" }, result.RewardPlatePositions.GetRange(0, 2).ConvertAll(p => p.GetComponentInChildren<RewardPlate>().rewardAmountLabel.label.text));
		Game.Tap("Claim");
		Assert.NotNull(Object.FindObjectOfType<BragInputDialog>());
		Game.Tap("BragInputDialog(Clone)/ButtonOk", 300);
		Assert.Null(Object.FindObjectOfType<ModalDialogContent>());

		// The save is read back as well, so the result has been stored and not only applied in
		// memory.
		GameState saved = ((CGSOffline)Env.cgs).LoadOfflineGame();
		foreach (GameState state in new[] { Env.play.rules.gameState, saved })
		{
			Assert.Equal(RefUtils.GetInt(Env.play.reference, "vp_win"), state.pvpWinPoints);
			Assert.Equal(20, state.Inventory.ThirdCurrency);
			Assert.Equal(10, state.PlayerData.Experience);
			Assert.Null(state.ActiveDuelData);
		}
		Game.StopServices();
	}

	// The phone's keyboard fills the nickname's input: the test sets its value.
	[Fact]
	public void NicknameDialogRefusesAnEmptyNameAndKeepsAGoodOne()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		Game.Tap("5. ButtonPVP");
		NicknameDialog dialog = Object.FindObjectOfType<NicknameDialog>();
		// An empty name opens an error dialog and leaves nicknameChanged false.
		dialog.InputControl.value = "";
		Game.Tap("NicknameDialog(Clone)/ButtonOk", 120);
		StandardDialog error = Object.FindObjectOfType<StandardDialog>();
		Assert.Equal(Strings.GetString("LID_NICKNAME_EMPTY"), error.Message.label.text);
		Game.Tap("OkGroup/ButtonOk");
		Assert.False(Env.play.rules.gameState.nicknameChanged);

		dialog.InputControl.value = "Agent47";
		Game.Tap("NicknameDialog(Clone)/ButtonOk", 120);
		Assert.Null(Object.FindObjectOfType<ModalDialogContent>());
		Assert.Equal("Agent47", Game.Screen<PVPLandingScreen>().CommonPanel.Name.label.text);

		Game.Start();
		Assert.Equal("Agent47", Env.play.rules.gameState.nickname);
		Game.Tap("5. ButtonPVP");
		// Once a name is kept, the PVP button no longer asks for one.
		Assert.Null(Object.FindObjectOfType<NicknameDialog>());
		Game.StopServices();
	}

	// All in spends every bar; with none left, finding an opponent opens the energy dialog, where a recharger is bought and used.
	[Fact]
	public void WithNoEnergyLeftTheEnergyDialogOpensAndARechargerRefillsIt()
	{
		Game.NewPlayer();
		Game.Start();
		FindOpponent();
		// All In also goes on to scenes that are not written.
		Engine.rethrowExceptions = false;
		Game.Tap("AllIn", 300);
		// The restart returns to the landing screen with the spent energy kept.
		Game.Start();
		Assert.Equal(0, Env.play.rules.GetEnergy());
		Game.Tap("5. ButtonPVP");
		Game.Tap("FindMatch");
		Assert.NotNull(Object.FindObjectOfType<EnergyDialog>());
		Game.Screen<PVPLandingScreen>();

		StoreItemRef full = Env.play.rules.GetRefillEnergyItem(true);
		Game.Tap("FullEnergyRecharger/ButtonBuy");
		// A new player starts with 10 hard currency.
		Assert.Equal(10 - full.price_HC, Env.play.rules.HardCurrency);
		// Buying puts the recharger in the inventory. Using it fills energy to the maximum and
		// takes it away.
		Assert.Equal(1, Env.play.rules.GetAmount(full.Get_item_id()));
		Game.Tap("FullEnergyRecharger/ButtonUse");
		Assert.Equal(Env.play.rules.GetMaxEnergy(), Env.play.rules.GetEnergy());
		Assert.Equal(0, Env.play.rules.GetAmount(full.Get_item_id()));
		Game.Tap("EnergyDialog(Clone)/ButtonOk");
		Assert.Null(Object.FindObjectOfType<EnergyDialog>());
		Game.StopServices();
	}

	// The social screen opens on the battle log; its tabs switch the pages.
	[Fact]
	public void SocialScreensTabsShowTheBattleLogAndTheLeaderboards()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("4. ButtonSocial");
		SocialScreen social = Game.Screen<SocialScreen>();
		Assert.True(social.BattleLog.gameObject.activeSelf);
		Assert.False(social.Leaderboards.gameObject.activeSelf);
		// A new player's empty log shows page 1 of 0.
		Assert.Equal(string.Format(Strings.GetString("LID_BATTLELOG_PAGES"), 1, 0), social.BattleLog.pagesLabel.label.text);

		Game.Tap("2. LeaderboardsButton");
		Assert.True(social.Leaderboards.gameObject.activeSelf);
		Assert.False(social.BattleLog.gameObject.activeSelf);
		Assert.Equal("LeaderboardSocial", social.GetScreenName());
		Game.Tap("1. BattleLogButton");
		Assert.True(social.BattleLog.gameObject.activeSelf);
		Game.StopServices();
	}
}
