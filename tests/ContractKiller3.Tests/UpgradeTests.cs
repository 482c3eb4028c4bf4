/*
 * Drives the game UI through the Game helpers to check weapon crafting, timed and instantly
 * finished weapon upgrades, refusal of an unaffordable upgrade, and base upgrades. Results are
 * read from Env.play rules and the watchdog. Each test starts a new player, and a second
 * Game.Start checks that the state is loaded again before StopServices ends the test.
 */
using System;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

public class UpgradeTests
{
	[Fact]
	public void CraftTabCraftsAWeaponFromItsPartsAndTheNextStartLoadsIt()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("ViewEvent"); // a new player is first told of the VIP event running now
		// Before the reward the M4A1 recipe lacks ingredients, so the craft below is possible only
		// because of the reward.
		Assert.False(Env.play.rules.IsEnoughIngredients(Env.play.reference.Get<StoreItemRef>("store_weapon_m4a1").craftRecipe));
		// the VIP event's first reward gives the M4A1's parts
		Env.play.rules.GiveReward(Env.play.reference.Get<RewardRef>("vip_event_1_reward_1"), Env.serverTime.UtcNow);
		Assert.Equal(5, Env.play.rules.gameState.Inventory.GetCountableItemCount("part_m4a1"));
		Game.Tap("2. ButtonCraft");
		Assert.Equal("weapon_m4a1", Game.Screen<StoreScreen>().GetComponentInChildren<StoreScreenContentWeapon>().ItemRef.Get_item_id());

		Game.Tap("Craft", 120);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_m4a1"));
		// Crafting uses up all five parts and then leaves the assault weapons screen open.
		Assert.Equal(0, Env.play.rules.gameState.Inventory.GetCountableItemCount("part_m4a1"));
		Assert.Equal("weapons_assault", ScreensManager.Instance.GetCurrentScreenName());

		Game.Start();
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_m4a1"));
		Game.StopServices();
	}

	[Fact]
	public void WeaponUpgradeFinishesAfterItsTimerOrForHardCurrencyAndRaisesThePower()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("WeaponPlate(Clone)/Upgrade");
		Assert.Equal("M1911", Game.Screen<UpgradesScreen>().Name.label.text);
		Game.Tap("StoreButtonBuy(Clone)", 180);
		// The refusal test shows a new player holds 1000 soft currency, so the damage upgrade cost
		// 100. It stays in the watchdog while its timer runs, and power stays 10 until then.
		Assert.Equal(900, Env.play.rules.SoftCurrency);
		Assert.NotNull(Env.watchdog.GetItem("store_wu_pistol_damage_1"));
		Assert.Equal(10, PistolPower());

		Game.Tap("TopBoard/Back");
		// Pumps up to 3000 engine frames, without Env.Update, until the completion dialog appears.
		// The damage upgrade is applied only then, raising power from 10 to 13.
		for (int frame = 0; frame < 3000 && UnityEngine.Object.FindObjectOfType<UpgradeCompletedDialog>() == null; frame++)
		{
			Engine.RunFrame();
		}
		Assert.Equal("YOUR M1911 UPGRADE IS FINISHED", UnityEngine.Object.FindObjectOfType<UpgradeCompletedDialog>().Message.label.text);
		Assert.Equal(13, PistolPower());

		Game.Tap("ButtonUpgrade");
		// The first buy starts the fire-rate timer. The second finishes it at once for hard
		// currency, taking it from 10 to 6 and removing the watchdog entry.
		Game.Tap("StoreButtonBuy(Clone)", 180);
		Assert.NotNull(Env.watchdog.GetItem("store_wu_pistol_fire_rate_1"));
		Game.Tap("StoreButtonBuy(Clone)", 180);
		Assert.Null(Env.watchdog.GetItem("store_wu_pistol_fire_rate_1"));
		Assert.Equal(6, Env.play.rules.HardCurrency);
		Assert.Equal("16", Game.Screen<UpgradesScreen>().PowerLabel.label.text.Substring(0, 2));

		Game.Start();
		Assert.Equal(16, PistolPower());
		// Soft currency went from 900 to 750 for the fire-rate upgrade. The power of 16 is still
		// there after the restart.
		Assert.Equal(750, Env.play.rules.SoftCurrency);
		Game.StopServices();
	}

	[Fact]
	public void AnUpgradeThePlayerCannotAffordIsRefused()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("WeaponPlate(Clone)/Upgrade");
		UpgradeNodePlate reload = Array.Find(UnityEngine.Object.FindObjectsOfType<UpgradeNodePlate>(), p => p.Ref.id == "wu_pistol_reload_time_1");
		Assert.True(UICamera.Click(reload.gameObject));
		Engine.RunFrames(60);
		// The reload plate is picked out by its ref id among all node plates. Its 5,000 price is
		// above the 1000 soft currency a new player holds.
		Assert.Equal("5,000", GameObject.Find("StoreButtonBuy(Clone)/PriceBlock/Amount").GetComponent<UILabel>().text);

		Game.Tap("StoreButtonBuy(Clone)", 180);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CurrencyConversionDialog>());
		Game.Tap("Close");
		Assert.Null(UnityEngine.Object.FindObjectOfType<CurrencyConversionDialog>());
		// Closing the conversion dialog leaves both currencies, the watchdog and the purchase
		// state as they were.
		Assert.Equal(new[] { 1000, 10 }, new[] { Env.play.rules.SoftCurrency, Env.play.rules.HardCurrency });
		Assert.Null(Env.watchdog.GetItem("store_wu_pistol_reload_time_1"));
		Assert.False(Env.play.rules.IsUpgradePurchaised("wu_pistol_reload_time_1"));
		Game.StopServices();
	}

	[Fact]
	public void BaseUpgradesRaiseItsParametersAndItsTierAndTheNextStartLoadsThem()
	{
		Game.NewPlayer();
		Game.Start();
		Game.Tap("3. ButtonBaseManagment");
		Game.Tap("BasePlate");
		Assert.Equal("BASE", Game.Screen<UpgradesScreen>().Name.label.text);
		Game.Tap("StoreButtonBuy(Clone)", 180);
		Game.Tap("StoreButtonBuy(Clone)", 180);
		// Two buys raise the vault cap to 1500. The next two complete an upgrade that shows the
		// wide dialog, which is dismissed before the fifth buy.
		Assert.Equal(1500, Env.play.GetEquippedBaseDescriptor().vault_cap);

		Game.Tap("StoreButtonBuy(Clone)", 180);
		Game.Tap("StoreButtonBuy(Clone)", 180);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UpgradeCompletedWideDialog>());
		Assert.Equal(150, Env.play.GetEquippedBaseDescriptor().supply_cap);
		Game.Tap("ButtonContinue");

		Game.Tap("StoreButtonBuy(Clone)", 180);
		Assert.Equal(2, Env.play.GetEquippedBaseDescriptor().UpgradeTier);
		// Five buys starting from 1000 soft and 10 hard leave 550 soft and 5 hard, with the base
		// at tier 2.
		Assert.Equal(new[] { 550, 5 }, new[] { Env.play.rules.SoftCurrency, Env.play.rules.HardCurrency });

		Game.Start();
		Assert.Equal(2, Env.play.GetEquippedBaseDescriptor().UpgradeTier);
		Assert.Equal(2500, Env.play.GetEquippedBaseDescriptor().vault_cap);
		Game.StopServices();
	}

	/// <summary>
	/// The power Env.play computes for the default pistol's PlayerWeaponRef.
	/// </summary>
	static int PistolPower()
	{
		return Env.play.GetPower(Env.play.reference.Get<PlayerWeaponRef>("weapon_pistol"));
	}
}
