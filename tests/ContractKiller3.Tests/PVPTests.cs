using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

public class PVPTests
{
	[Fact]
	public void FindingOpponentsSpendsTheFindPriceThatRisesWithEachFind()
	{
		Game.NewPlayer();
		TopBoard top = Game.Start();
		int[] prices = Env.play.rules.GetPlayerLevelRef().pvp_find_prices_int.ToArray();
		Game.Tap("5. ButtonPVP");
		Game.Tap("ButtonOk", 120);
		Assert.Equal(prices[0].ToString(), Game.Screen<PVPLandingScreen>().CommonPanel.Price.label.text);

		Game.Tap("FindMatch", 300);
		PVPMatchupScreen matchup = Game.Screen<PVPMatchupScreen>();
		Assert.Equal(1000 - prices[0], Env.play.rules.SoftCurrency);
		Assert.Equal("trololosha", matchup.EnemyName.label.text);
		Assert.Equal(prices[1].ToString(), matchup.FindNewTargetButton.CurrencyAmountLabel.label.text);

		Game.Tap("FindNext", 300);
		Assert.Equal(1000 - prices[0] - prices[1], Env.play.rules.SoftCurrency);
		Assert.Equal((1000 - prices[0] - prices[1]).ToString("n0"), top.SoftCurrencyLabel.label.text);
		Assert.Equal(prices[2], Env.play.rules.GetPvpFindPrice());

		Game.Start();
		Assert.Equal(1000 - prices[0] - prices[1], Env.play.rules.SoftCurrency);
		Assert.Equal(prices[2], Env.play.rules.GetPvpFindPrice());
		Game.StopServices();
	}

	// The phone's keyboard fills the nickname's input: the test sets its value.
	[Fact]
	public void NicknameDialogRefusesAnEmptyNameAndKeepsAGoodOne()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("5. ButtonPVP");
		NicknameDialog dialog = Object.FindObjectOfType<NicknameDialog>();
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
		Assert.Null(Object.FindObjectOfType<NicknameDialog>());
		Game.StopServices();
	}
}
