/*
 * Tests how guards take damage, with the test class itself subscribed to MessageUnitReadyToDie to
 * record each death report. SpawnGuard resets the engine and clears the messenger's private
 * message list by reflection, dropping subscribers from earlier tests. It then subscribes this
 * instance and builds a guard with AIDestructible and BaseAIUnit.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Destructible;

public class DamageTests : MessageUnitReadyToDie.ISubscriber
{
	/// <summary>
	/// xUnit creates a new instance for each test, so each test starts with an empty list.
	/// </summary>
	readonly List<Unit> readyToDie = new List<Unit>();

	void MessageUnitReadyToDie.ISubscriber.OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
	{
		readyToDie.Add(unit);
	}

	[Fact]
	public void GuardKilledByExplosionsDiesOnceAndIgnoresFurtherHits()
	{
		AIDestructible guard = SpawnGuard(100f);
		var weapon = new ExplosiveActor.ExplosiveWeapon();
		// 40 damage per blast: 100 goes to 60, then 20, and the third blast destroys the guard
		// with hp held at 0.
		var blast = new ExplosiveDamageDescription(40f, 1f, 0f, 0f, false, Vector3.zero);
		int destructed = 0;
		guard.destructedEvent += (d, w, dmg, h) => destructed++;

		Assert.Equal(DamageResult.Damaged, guard.ReceiveDamage(weapon, blast, null));
		Assert.Equal(DamageResult.Damaged, guard.ReceiveDamage(weapon, blast, null));
		Assert.Equal(20f, guard.hp);
		Assert.Empty(readyToDie);

		Assert.Equal(DamageResult.Destructed, guard.ReceiveDamage(weapon, blast, null));
		// A destroyed guard ignores further hits and does not raise destructedEvent or a death
		// report again.
		Assert.Equal(DamageResult.Ignored, guard.ReceiveDamage(weapon, blast, null));

		Assert.Equal(0f, guard.hp);
		Assert.Equal(1, destructed);
		Assert.Equal(new[] { guard.GetComponent<Unit>() }, readyToDie);
	}

	[Fact]
	public void StunDoesNoHarmAndAHealedGuardCanDieAgain()
	{
		AIDestructible guard = SpawnGuard(50f);
		int damaged = 0;
		guard.receiveDamageEvent += (d, w, dmg, h) => damaged++;
		var shot = new DamageDescription(80f, 1f, 0f, 0f);

		// The stun description is ignored: hp stays at 50 and receiveDamageEvent does not fire.
		Assert.Equal(DamageResult.Ignored, guard.ReceiveDamage(null, new DamageDescription(80f, 1f, 0f, 0f, true, false), null));
		Assert.Equal(50f, guard.hp);
		Assert.Equal(0, damaged);

		Assert.Equal(DamageResult.Destructed, guard.ReceiveDamage(null, shot, null));
		guard.Heal(guard.maxHP);	// as BaseAIUnit.Activate does when the pool hands the guard out again
		Assert.False(guard.isDestructed);
		Assert.Equal(50f, guard.hp);
		Assert.Equal(DamageResult.Destructed, guard.ReceiveDamage(null, shot, null));
		Assert.Equal(2, readyToDie.Count);
		// Only the two lethal shots raised receiveDamageEvent.
		Assert.Equal(2, damaged);
	}

	AIDestructible SpawnGuard(float health)
	{
		Engine.Reset();
		((List<Message>)typeof(GameMessenger).GetField("_messages", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
		var go = new GameObject("Guard");
		var destructible = go.AddComponent<AIDestructible>();
		go.AddComponent<BaseAIUnit>();
		// The asserted hp shows the guard starting at this maxHP, even though it is set after the
		// components are added.
		destructible.maxHP = health;
		return destructible;
	}
}
