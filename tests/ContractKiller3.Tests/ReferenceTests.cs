/*
 * Tests the shipped reference data: setting lookups, typed row access, timed overrides, player
 * levels and supply rules. LoadShippedReference resets the engine and shuts down any Play,
 * ServerTime or Overrides service left running. It then restarts them in offline-proxy mode and
 * loads the reference, so each test starts from the shipped data alone.
 */
using System;
using System.Text;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

public class ReferenceTests
{
	/// <summary>
	/// Three timed patches: one for an id the reference lacks, one whose window covers the test run
	/// and raises energy_max_bars to 15, and one whose window has already closed, so
	/// energy_restore_time keeps its shipped 600.
	/// </summary>
	private const string Override =
		"<overrides>" +
		"<patch id=\"no_such_setting\"><timing start=\"2000-01-01T00:00:00Z\" end=\"2100-01-01T00:00:00Z\"/><set property=\"value\" value=\"1\"/></patch>" +
		"<patch id=\"energy_max_bars\"><timing start=\"2000-01-01T00:00:00Z\" end=\"2100-01-01T00:00:00Z\"/><set property=\"value\" value=\"15\"/></patch>" +
		"<patch id=\"energy_restore_time\"><timing start=\"2000-01-01T00:00:00Z\" end=\"2001-01-01T00:00:00Z\"/><set property=\"value\" value=\"1\"/></patch>" +
		"</overrides>";

	[Fact]
	public void ShippedReferenceServesSettingsRowsAndOverrides()
	{
		Reference reference = LoadShippedReference();
		Env.overrides.Init(Encoding.UTF8.GetBytes(Override), null);
		// References are refreshed after the overrides are loaded, so the patches reach the cached
		// settings.
		Env.play.RefreshAllReferences();
		PlayRules rules = new PlayRules(reference, GameStateFactory.CreateInitial(reference), Env.play);
		// 600 experience puts the player at level 2, whose PvP find prices are 15, 30 and 45.
		rules.gameState.PlayerData.Experience = 600;

		Assert.Equal(1800, RefUtils.GetInt(reference, "seconds_in_pause_to_restart_menu"));
		Assert.Equal(15, RefUtils.GetInt(reference, "energy_max_bars"));
		Assert.Equal(600, RefUtils.GetInt(reference, "energy_restore_time"));
		Assert.Equal(2, rules.GetPlayerLevel());
		Assert.Equal(new[] { 15, 30, 45 }, rules.GetPlayerLevelRef().pvp_find_prices_int);
		Assert.Equal(WeaponType.Assault, reference.Get<PlayerWeaponRef>("weapon_pistol").type);
		Assert.Equal(1000, rules.SoftCurrency);
	}

	[Fact]
	public void MissingIdGivesNullAndAnotherClassIsAnError()
	{
		Reference reference = LoadShippedReference();

		Assert.Null(reference.Get<CommonRef>("no_such_setting"));
		// Get on an id that exists under another class throws, and the message names the id, while
		// Find returns null both for that case and for a missing id.
		Exception wrongClass = Assert.ThrowsAny<Exception>(() => reference.Get<PlayerLevelRef>("energy_max_bars"));
		Assert.Contains("energy_max_bars", wrongClass.Message);
		Assert.Null(reference.Find<CommonRef>("no_such_setting"));
		Assert.Null(reference.Find<PlayerLevelRef>("energy_max_bars"));
		Assert.Equal(5, RefUtils.GetIntOrDefault(reference, "no_such_setting", 5));
		Assert.Contains(reference.GetAll<WeaponRef>(), weapon => weapon.id == "weapon_pistol");
	}

	[Fact]
	public void SupplyGrowsWithTimeUpToItsCapAndTheVaultLimitsCollecting()
	{
		Reference reference = LoadShippedReference();
		PlayRules rules = new PlayRules(reference, GameStateFactory.CreateInitial(reference), Env.play);
		// Supply is measured from the last collect time of a new game state, with the stored count
		// zeroed.
		DateTime start = rules.gameState.PlayerData.LastTimeOfCollectSupply;
		rules.gameState.PlayerData.SupplyCount = 0;

		// Five minutes yield nothing, one hour yields 10, and thirty hours stop at the cap of 100.
		Assert.Equal(0, rules.GetAvailableSupply(start.AddMinutes(5)));
		Assert.Equal(10, rules.GetAvailableSupply(start.AddHours(1)));
		Assert.Equal(100, rules.GetAvailableSupply(start.AddHours(30)));

		// At 995 third currency only 5 more fit, so only 5 of the 100 available supply can be
		// collected; adding 50 more stops at 1000 and leaves nothing collectable.
		rules.AddCurrency(995, CountableItem.Type.tc, CurrencySource.SUPPLY, false);
		Assert.Equal(5, rules.GetCollectableSupplyCount(start.AddHours(30)));
		rules.AddCurrency(50, CountableItem.Type.tc, CurrencySource.SUPPLY, false);
		Assert.Equal(1000, rules.ThirdCurrency);
		Assert.Equal(0, rules.GetCollectableSupplyCount(start.AddHours(30)));
	}

	private static Reference LoadShippedReference()
	{
		Engine.Reset();
		// A null entry is a service that was never started, so there is nothing to shut down.
		foreach (Service service in new Service[] { Env.play, Env.serverTime, Env.overrides })
		{
			if (service != null)
			{
				Env.ShutdownService(service);
			}
		}
		Env.flags = new FlagsWrapper<EnvFlags>();
		Env.flags.Set(EnvFlags.UsesOfflineProxy);
		Env.play = Env.StartupService<Play>();
		Env.serverTime = Env.StartupService<ServerTime>();
		Env.overrides = Env.StartupService<Overrides>();
		Env.play.AssignReference(ReferenceReader.Read());
		Env.play.CacheAllReferences();
		return Env.play.reference;
	}
}
