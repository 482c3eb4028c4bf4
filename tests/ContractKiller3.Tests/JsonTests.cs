/*
 * Checks that command requests carry their command name and parameters. It also checks that
 * JSONCodec keeps a derived class and fields such as lists and UTC dates through encode and
 * decode. StartOfflinePlay shuts down only Play and the offline server, if present, before
 * starting them again with the reference data.
 */
using System;
using System.Collections.Generic;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

public class JsonTests
{
	[Fact]
	public void CommandRequestAndMarkedRefsKeepTheirDerivedClass()
	{
		StartOfflinePlay();
		// A fresh GameProperties replaces the null that StartOfflinePlay leaves.
		Env.props = ScriptableObject.CreateInstance<GameProperties>();
		string request = new Cmd_startMission(new Cmd_startMission.Request.Parameters { missionID = "mission_1" }).GetRequestJSONed();
		Assert.Contains("\"missionID\":\"mission_1\"", request);
		Assert.Contains("\"command\":\"startMission\"", request);

		var weapons = new List<WeaponRef> { new PlayerWeaponRef { id = "w", type = WeaponType.Sniper, damage_value = 25f } };
		var vipEvent = new VIPEventRef { id = "vip", reward_ids = new List<string> { "r1", "r2" }, begin_date_utc = new DateTime(2026, 1, 2, 0, 0, 0, DateTimeKind.Utc) };

		// The list is typed as the base WeaponRef, yet its element must decode as PlayerWeaponRef.
		PlayerWeaponRef weapon = Assert.IsType<PlayerWeaponRef>(JSONCodec.Decode<List<WeaponRef>>(JSONCodec.Encode(weapons))[0]);
		VIPEventRef decodedEvent = JSONCodec.Decode<VIPEventRef>(JSONCodec.Encode(vipEvent));

		Assert.Equal(WeaponType.Sniper, weapon.type);
		Assert.Equal(25f, weapon.damage_value);
		Assert.Equal(new[] { "r1", "r2" }, decodedEvent.reward_ids);
		// Compared in UTC, so a decoded value with a local kind still matches the same instant.
		Assert.Equal(vipEvent.begin_date_utc, decodedEvent.begin_date_utc.ToUniversalTime());
	}

	private static CGSOffline StartOfflinePlay()
	{
		Engine.Reset();
		// Both are null on the first use in a run, so they are skipped.
		foreach (Service service in new Service[] { Env.play, Env.cgs })
		{
			if (service != null)
			{
				Env.ShutdownService(service);
			}
		}
		Env.flags = new FlagsWrapper<EnvFlags>();
		Env.props = null;
		Env.play = Env.StartupService<Play>();
		Env.cgs = Env.StartupService<CGSOffline>();
		Env.play.AssignReference(ReferenceReader.Read());
		Env.play.CacheAllReferences();
		Env.play.rules = new PlayRules(Env.play.reference, GameStateFactory.CreateInitial(Env.play.reference), Env.play);
		return (CGSOffline)Env.cgs;
	}
}
