using Xunit;
using Zenmetor.ContractKiller3;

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
}
