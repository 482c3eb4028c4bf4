/*
 * Chooses and runs VIP events. A running event is a watchdog item holding its id and end time.
 * TryRunVIPEvent installs a chosen event only when none is running or when it outranks the current
 * one, and it resets the event's hard-currency spend counter. UpdateVIPEventState adds spending to
 * that counter and queues rewards whose goals were crossed, and CheckAndGiveReward later hands out
 * each queued reward once.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesVIPEvent
	{
		public static VIPEventRef GetCurrentVIPEvent(PlayRules rules)
		{
			VIPEventRef vipEvent = null;
			// Returns the first watchdog item whose id resolves to a VIPEventRef, or null when
			// none does.
			foreach (WatchdogItem item in rules.gameState.WatchdogItems)
			{
				EntityRef entity = rules.reference.Find<EntityRef>(item.Id);
				if (entity is VIPEventRef)
				{
					vipEvent = entity as VIPEventRef;
					break;
				}
			}
			return vipEvent;
		}

		public static void CheckForVIPEventsForMission(PlayRules rules, MissionRef mission, DateTime now)
		{
			VIPEventRef vipEvent = null;
			
			foreach (var availableEvent in rules.reference.GetAll<VIPEventRef>())
			{
				if (!availableEvent.Get_autorun())
				{
					continue;
				}
				
				if (availableEvent.Get_available_after_mission() != mission.id)
				{
					continue;
				}

				// Skips an event only when the kept one has strictly higher priority, so among
				// equal priorities the later one in the list wins: priorities 2, 5, 5 pick the
				// third.
				if (vipEvent != null && vipEvent.Get_priority() > availableEvent.Get_priority())
				{
					continue;
				}
				
				vipEvent = availableEvent;
			}
			
			TryRunVIPEvent(rules, vipEvent, now);
		}

		public static void RefreshVIPEvent(PlayRules rules)
		{
			DateTime now = Env.serverTime.UtcNow;
			VIPEventRef vipEvent = null;
			
			foreach (var availableEvent in rules.reference.GetAll<VIPEventRef>())
			{
				if (availableEvent.Get_autorun())
				{
					continue;
				}
				
				// The window includes both ends: the begin date and the begin date plus duration
				// hours.
				if (availableEvent.Get_begin_date_utc() > now
					|| now > availableEvent.Get_begin_date_utc().AddHours(availableEvent.Get_duration_hours()))
				{
					continue;
				}
				
				string requredMission = availableEvent.Get_available_after_mission();
				if (!string.IsNullOrEmpty(requredMission) && !rules.IsMissionCompleted(requredMission))
				{
					continue;
				}

				if (vipEvent != null && vipEvent.Get_priority() > availableEvent.Get_priority())
				{
					continue;
				}
				
				vipEvent = availableEvent;
			}
						
			TryRunVIPEvent(rules, vipEvent, now);
		}

		public static void UpdateVIPEventState(PlayRules rules, int hcSpent)
		{
			VIPEventRef currentVipEvent = rules.RefreshAndGetCurrentVIPEvent();
			if (currentVipEvent != null)
			{
				int oldHcSpent = rules.gameState.PlayerData.CurrentVIPEventHCSpent;
				rules.gameState.PlayerData.CurrentVIPEventHCSpent += hcSpent;
				int newHcSpent = rules.gameState.PlayerData.CurrentVIPEventHCSpent;
				
				foreach (VIPEventRewardRef reward in currentVipEvent.rewards)
				{
					// Each goal fires once, on the spend that crosses it: an old total of 40 plus
					// 30 gives 70, which queues goals 50 and 70 but not 40, already reached.
					if ((oldHcSpent < reward.hc_goal) && (reward.hc_goal <= newHcSpent))
					{
						rules.gameState.PlayerData.PendingVIPEventRewards.Add(reward.id);
					}
				}
			}
		}
	
		public static bool CheckAndGiveReward(PlayRules rules, string rewardId)
		{
			if (rules.gameState.PlayerData.PendingVIPEventRewards.Contains(rewardId))
			{
				// Removes one occurrence, so each queued entry pays out once.
				rules.gameState.PlayerData.PendingVIPEventRewards.Remove(rewardId);
				rules.GiveVIPEventReward(rewardId);
				return true;
			}
			
			return false;
		}
		
		public static void GiveReward(PlayRules rules, VIPEventRewardRef reward)
		{
			if (reward == null)
			{
				return;
			}
			
			rules.GiveReward(reward, Env.serverTime.UtcNow);			
		}

		private static void TryRunVIPEvent(PlayRules rules, VIPEventRef vipEvent, DateTime now)
		{
			if (vipEvent == null)
			{
				return;
			}
			
			VIPEventRef currentVipEvent = GetCurrentVIPEvent(rules);
			// Equal priority keeps the current event, so selecting the running event again neither
			// restarts it nor resets its spend.
			if (currentVipEvent == null || currentVipEvent.Get_priority() < vipEvent.Get_priority())
			{
				if (currentVipEvent != null)
				{
					rules.RemoveWatchdogItems(currentVipEvent.id);
				}
	
				// Autorun events start now; scheduled events keep their begin date, so their end
				// time stays fixed.
				var startTime = vipEvent.autorun ? now : vipEvent.Get_begin_date_utc();
				
				rules.AddWatchdogItem(
					vipEvent.id,
					startTime.AddHours(vipEvent.Get_duration_hours())
				);
	
				rules.gameState.PlayerData.CurrentVIPEventHCSpent = 0;
			}
		}
	}
}
