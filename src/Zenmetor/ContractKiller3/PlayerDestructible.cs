/*
 * Handles damage to the player. ReceiveDamage lets any armor change the damage description first.
 * While hp is positive, it subtracts the amount from GetActualDamage. That amount is the cover
 * damage when the protagonist is covering; otherwise it is the human damage, scaled by a run
 * multiplier while the player moves. The result is then scaled by ReceivedDamageCurve at the
 * fraction of hp already lost. After the subtraction, UpdateHPByImmortality holds hp at no less
 * than 10% of maxHP in tutorial-immortal or weapon-trial missions, so the death branch cannot be
 * reached there. The receive-damage event fires only for hits that are not ignored.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	using UnityEngine;
	using Zenmetor.Destructible;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.AI.Humanoid;

	public class PlayerDestructible : ArmoredDestructible
	{
		/// <summary>
		/// Not serialized; PlayerUnit.Activate sets it at runtime from a curve reference. While it
		/// is null, no curve scaling is applied.
		/// </summary>
		[NonSerialized]
		public AnimationCurve ReceivedDamageCurve;

		private const float MIN_HP_FRACTION_WHEN_IMMORTAL = 0.1f;

		public override bool			ignoreDamage
		{
			get
			{
				Assertion.Fail("we shouldn't get here");
				return false;
			}
		}

		public float damage_multiplier_on_side_run = 1.0f;
		public float damage_multiplier_on_forward_run = 1.0f;

		protected  override float GetActualDamage(DamageDescription damage)
		{
			float amount;
			if(GameplayController.PlayerController.Protagonist.IsCovering) 
			{
				// While covering, only cover_damage counts and the damage field of the description
				// is set to zero.
				damage.damage = 0f;
				amount = damage.cover_damage;
			} 
			else 
			{
				damage.cover_damage = 0f;
				amount = damage.human_damage;

				if(GameplayController.PlayerController.IsPlayerMoving()) 
				{
					// Moving toward a node with a higher Frontline counts as a forward run; any
					// other move, including to an equal Frontline, uses the side-run multiplier.
					if(GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.Frontline < 
					   GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode.Frontline) 
					{
						amount *= damage_multiplier_on_forward_run;
					} 
					else 
					{
						amount *= damage_multiplier_on_side_run;
					}
				}
			}

			if(ReceivedDamageCurve != null)
			{
				// The curve input is the fraction of hp lost, clamped to 0..1. At hp 30 of maxHP
				// 100 the input is 0.7; at full hp it is 0.
				float time= Mathf.Clamp01(1f - hp/maxHP);
				float multiplier = ReceivedDamageCurve.Evaluate(time);
				amount *= multiplier;
			}

			return amount;
		}

		public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (GetArmor() != null)
				damage = GetArmor().ModifyDamage(damage);

			DamageResult result;
			// A player with hp at or below zero takes no further damage. IgnoreAllDamage in
			// PlayerUnit always returns false, so only the hp test decides here.
			if (0 < hp && false == GameplayController.PlayerController.Protagonist.IgnoreAllDamage)
			{
				float oldAmount = GetActualDamage(damage);
				hp -= oldAmount;
				
				// Runs before the death check so an immortal player is lifted back up first. With
				// maxHP 200 and hp dropping to -5, hp becomes 20 and Die is not called.
				UpdateHPByImmortality();

				if (hp <= 0)
				{
					Die(weapon, damage, hitable);
					result = DamageResult.Destructed;
				}
				else
				{ 
					// A hit whose final amount is below Single.Epsilon is reported as Ignored, for
					// example when a curve or multiplier gives 0, so it raises no damage event.
					if(oldAmount < Single.Epsilon)
						result = DamageResult.Ignored;
					else
						result = DamageResult.Damaged;
				}
			}
			else
			{
				result = DamageResult.Ignored;
			}

			if (result != DamageResult.Ignored)
				CallReceiveDamageEvent(weapon, damage, hitable);

			return result;	
		}

		void UpdateHPByImmortality()
		{
			bool playerIsImmortal = TutorialProps.PlayerIsImmortal;
			bool isWeaponTrial = PrototypeGame.Mission.IsWeaponTrial;
			bool immortalIsActivated = playerIsImmortal || isWeaponTrial;
			if (immortalIsActivated)
			{
				float fracturedHP = hp / maxHP;
				if(fracturedHP < MIN_HP_FRACTION_WHEN_IMMORTAL)
				{
					hp = MIN_HP_FRACTION_WHEN_IMMORTAL * maxHP;
				}	
			}

		}

	}
	
}
