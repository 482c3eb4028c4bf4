/*
 * Tests bank purchases and currency shortages through the running game's UI. The first test
 * switches the game to online by rewriting GameProperties.asset and approves both packs in the
 * store plugin but only one on the server, so server validation alone decides which pack is
 * credited. The finally block restores the file and the approvals.
 */
using System.IO;
using TelbetoServer;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AInAppPurchase;

public class BankTests
{
	[Fact]
	public void ABankPackPaidAndValidatedIsCreditedAndOneTheServerRefusesIsNot()
	{
		string asset = Path.Combine(Resources.root, "Config", "GameProperties.asset");
		string offline = File.ReadAllText(asset);
		try
		{
			// Replace needs this exact text; if the asset spells it differently, the game stays
			// offline.
			File.WriteAllText(asset, offline.Replace("\"Online\": false", "\"Online\": true"));
			Game.Start();
			IAPRef paid = Env.play.reference.Get<IAPRef>("iap_gold_pack_1");
			IAPRef refused = Env.play.reference.Get<IAPRef>("iap_gold_pack_2");
			// The store plugin approves both products, but the server approves only the paid one
			// on the next line.
			AInAppPurchase.approvedSkus.Add(paid.product_id);
			AInAppPurchase.approvedSkus.Add(refused.product_id);
			TelbetoGameServer.Instance.approvedProducts.Add(paid.product_id);
			// Baseline for the check below: the first pack adds exactly 50.
			int hc = Env.play.rules.HardCurrency;

			Game.Tap("TopBoard/Bank");
			Assert.Equal(2, Object.FindObjectsOfType<BankPlate>().Length);
			// "#1" selects the first active object with that name, as Game.Tap reads it.
			Game.Tap("BankPlate(Clone)#1", 300);
			Assert.Equal(hc + 50, Env.play.rules.HardCurrency);
			Assert.Equal(1, Env.play.rules.gameState.PlayerData.IAPsPurchased);
			Assert.Equal("50", Object.FindObjectOfType<IAPPurchaisedDialog>().Amount.label.text);
			Game.Tap("Ok");
			Assert.Null(Object.FindObjectOfType<DialogWait>());
			Assert.NotNull(Object.FindObjectOfType<BankDialog>());

			Game.Tap("BankPlate(Clone)#2", 300);
			// The refused pack leaves the total at the first pack's credit and ends in the network
			// error dialog.
			Assert.Equal(hc + 50, Env.play.rules.HardCurrency);
			Assert.True(Object.FindObjectOfType<NetworkErrorDialog>().RestartButton.activeSelf);
		}
		finally
		{
			// Restores the offline asset and empties both approval sets so later tests start
			// offline with nothing approved.
			File.WriteAllText(asset, offline);
			AInAppPurchase.approvedSkus.Clear();
			TelbetoGameServer.Instance.approvedProducts.Clear();
			Game.StopServices();
		}
	}

	// A TC shortage is offered a conversion to HC where the purchase asks for one, else the not-enough-TC dialog.
	[Fact]
	public void ATCShortageOffersAConversionWhereThePurchaseAsksForOneElseTheNotEnoughTCDialog()
	{
		Game.NewPlayer();
		Game.Start();
		StoreItemRef famas = Env.play.reference.Get<StoreItemRef>("store_weapon_famas");
		int bought = 0;
		// A new player can't pay the TC price; this overload, with true and a four-argument
		// callback, asks for the conversion dialog. The counter stays at zero unless a purchase
		// completes.
		Env.play.TryToBuy(famas, CountableItem.Type.tc, famas.price_TC, true, (item, currency, price, withConversion) => bought++);
		Engine.RunFrames(30);
		CurrencyConversionDialog conversion = Object.FindObjectOfType<CurrencyConversionDialog>();
		Assert.True(conversion.CurrencyTC.gameObject.activeSelf);
		Game.Tap("CurrencyConversionDialog(Clone)/Close");
		Assert.Null(Object.FindObjectOfType<CurrencyConversionDialog>());

		// The overload without the flag goes straight to the not-enough-TC dialog.
		Env.play.TryToBuy(famas, CountableItem.Type.tc, famas.price_TC, (item, currency, price) => bought++);
		Engine.RunFrames(30);
		Assert.NotNull(Object.FindObjectOfType<NotEnoughTCDialog>());
		Game.Tap("NotEnoughTCDialog(Clone)/Close");
		Assert.Null(Object.FindObjectOfType<NotEnoughTCDialog>());
		Assert.Equal(0, bought);
		Game.StopServices();
	}
}
