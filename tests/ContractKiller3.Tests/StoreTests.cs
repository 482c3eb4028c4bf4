/*
 * Tests store purchases end to end: weapons for soft and hard currency, equipment and grenades,
 * and the mystery box. Each test taps through the store by UI object names and checks the rules'
 * currency, the inventory and the shown labels. It then calls Game.Start again to check that the
 * purchase survived in the saved game. Tap clicks and then runs 60 frames, so the click's result
 * is applied before any assertion.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

public class StoreTests
{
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
		// The plate is matched by its store item, because several weapon plates are on screen at
		// once.
		WeaponItemPlate plate = Array.Find(UnityEngine.Object.FindObjectsOfType<WeaponItemPlate>(), p => p.Item == rifle);
		Assert.True(UICamera.Click(plate.gameObject));
		Engine.RunFrames(10);
		// Selecting a plate only shows the item; nothing is bought yet.
		Assert.False(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));

		Tap(BuyButton());
		Assert.Equal(1000 - rifle.price_SC, Env.play.rules.SoftCurrency);
		// The rifle costs 500, so 500 of the starting 1000 is left on the top board.
		Assert.Equal("500", top.SoftCurrencyLabel.label.text);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));
		// A bought weapon is equipped at once.
		Assert.True(plate.Equipped.activeSelf);

		Game.Start();
		Assert.Equal(500, Env.play.rules.SoftCurrency);
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_rifle"));
		Game.StopServices();
	}

	[Fact]
	public void WeaponForHardCurrencyTakesItsTypesSlotAndAnOwnedOneIsEquippedBack()
	{
		Game.NewPlayer();
		Game.Start();
		var inventory = Env.play.rules.gameState.Inventory;
		Game.Tap("1. ButtonStore");
		Game.Tap("SniperRifles");
		// Opening the sniper rifles with no plate tapped and buying makes the SVD the equipped
		// one.
		Tap(BuyButton());
		Assert.True(inventory.IsItemEquipped("weapon_sniper_svd"));

		StoreItemRef m82 = Env.play.reference.Get<StoreItemRef>("store_weapon_sniper_m82");
		Game.Tap("WeaponItemPlate(Clone)#2");
		// The M82 costs hard currency and replaces the SVD in the sniper slot.
		Tap(BuyButton());
		Assert.Equal(10 - m82.price_HC, Env.play.rules.HardCurrency);
		Assert.True(inventory.IsItemEquipped("weapon_sniper_m82"));
		Assert.False(inventory.IsItemEquipped("weapon_sniper_svd"));

		Game.Tap("WeaponItemPlate(Clone)#1");
		// Equipping the owned SVD again swaps it back without a purchase, and the pistol keeps its
		// own slot.
		Game.Tap("ContentWeapon/Equip");
		Assert.True(inventory.IsItemEquipped("weapon_sniper_svd"));
		Assert.False(inventory.IsItemEquipped("weapon_sniper_m82"));
		Assert.True(inventory.IsItemEquipped("weapon_pistol"));

		Game.Start();
		Assert.True(Env.play.rules.gameState.Inventory.IsItemEquipped("weapon_sniper_svd"));
		Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_sniper_m82"));
		Game.StopServices();
	}

	[Fact]
	public void EquipmentStoreSellsArmorAndACountableAndTheNextStartLoadsThem()
	{
		Game.NewPlayer();
		Game.Start();
		var rules = Env.play.rules;
		Game.Tap("1. ButtonStore");
		Game.Tap("EquipmentPlate");
		Game.Screen<EquipmentStoreScreen>();
		BigItemPlate armor = Plate("store_armor_light");
		int armorPrice = armor.Item.price_SC;
		Tap(armor.BuyButton.gameObject);
		Assert.Equal(1000 - armorPrice, rules.SoftCurrency);
		Assert.True(rules.gameState.Inventory.IsItemEquipped("armor_light"));
		Assert.True(armor.EquippedPlate.activeSelf);

		Game.Tap("Grenades");
		BigItemPlate grenades = Plate("store_frag_grenade_3");
		Tap(grenades.BuyButton.gameObject);
		Assert.Equal(1000 - armorPrice - Env.play.reference.Get<StoreItemRef>("store_frag_grenade_3").price_SC, rules.SoftCurrency);
		// The grenade pack adds 3 frag grenades, and the grenades category shows that count.
		Assert.Equal(3, rules.GetAmount("frag_grenade"));
		Assert.Equal("3", GameObject.Find("Categories/Grenades/AmountPositive/Label").GetComponent<UILabel>().text);

		Game.Start();
		Assert.True(Env.play.rules.gameState.Inventory.IsItemEquipped("armor_light"));
		Assert.Equal(3, Env.play.rules.GetAmount("frag_grenade"));
		Game.StopServices();
	}

	[Fact]
	public void MysteryBoxShowsWhatItGaveAndTheNextStartLoadsIt()
	{
		Game.NewPlayer();
		Game.Start();
		var rules = Env.play.rules;
		MysteryBoxRef box = Env.play.reference.Get<MysteryBoxRef>("store_mystery_box");
		Game.Tap("1. ButtonStore");
		Game.Tap("MysteryBoxes");
		// The box is bought and then stopped; the long frame counts give its animation time to
		// finish before the shown name is read.
		Game.Tap("ContentMysteryBox/BuyNormal", 300);
		Assert.Equal(1000 - box.price_SC, rules.SoftCurrency);
		Game.Tap("ContentMysteryBox/Stop", 600);
		string shown = GameObject.Find("ContentMysteryBox/Name").GetComponent<UILabel>().text;
		Game.Tap("ContentMysteryBox/Claim");

		// The given item is the only box item the new player now owns, and Single fails if none or
		// more than one was granted.
		StoreItemRef given = box.items.Select(i => Env.play.reference.Get<StoreItemRef>(i.storeItemId)).Single(s => rules.GetAmount(s.item_id) > 0);
		// The shown name is that item's formatted string with its amount.
		Assert.Equal(Strings.GetStringFormat(given.lid, given.amount), shown);
		Assert.Equal(given.amount, rules.GetAmount(given.item_id));

		Game.Start();
		Assert.Equal(1000 - box.price_SC, Env.play.rules.SoftCurrency);
		Assert.Equal(given.amount, Env.play.rules.GetAmount(given.item_id));
		Game.StopServices();
	}

	static BigItemPlate Plate(string storeItemId)
	{
		// Only active plates count, because plates of other categories may exist hidden; Single
		// throws if no plate or more than one plate matches.
		return UnityEngine.Object.FindObjectsOfType<BigItemPlate>().Single(p => p.gameObject.activeInHierarchy && p.Item.id == storeItemId);
	}

	// The buy button of the store screen shown (a content of an earlier test's game may have made one as well).
	static GameObject BuyButton()
	{
		return Game.Screen<StoreScreen>().GetComponentInChildren<StoreBuyButton>().gameObject;
	}

	static void Tap(GameObject button)
	{
		// A click that returns false fails the test here rather than at a later assertion.
		Assert.True(UICamera.Click(button));
		Engine.RunFrames(60);
	}
}
