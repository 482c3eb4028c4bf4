/*
 * Queues typed server commands and sends them one at a time from a per-frame Update. Each SendCmd_
 * method builds a command from its parameters, subscribes the caller's callback to the command's
 * OnResponse event and hands it to AddCmdToQueue. AddCmdToQueue drops a unique command that
 * matches one already queued, and stamps every accepted command with the server time. Update
 * starts the earliest command pending for start only while no command awaits a response and the
 * netflow is idle, updates commands in flight, then trims the oldest entries beyond a fixed cap.
 * Restart terminates unfinished commands and empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using System.Linq;
using System;

namespace Services
{
	/// <summary>
	/// Service that owns the single command list shared by every send, update and query method
	/// below; the list holds commands in every state until they are trimmed, removed or cleared.
	/// </summary>
	public class CGS : Service
	{
		/// <summary>
		/// The list must exist before any SendCmd_ method or Update runs, since both read cmdQueue
		/// without a null check.
		/// </summary>
		public CGS()
		{
			cmdQueue = new List<Cmd>();
		}

		#region Command interface methods
		#region Game state commands
		/// <summary>
		/// Nothing is sent here; the command only goes to the server on a later Update call.
		/// onResponse is subscribed to the command's OnResponse event, so it runs whenever the
		/// command raises that event. If AddCmdToQueue drops the command as a duplicate, the
		/// callback goes with it and is never called. The other SendCmd_ methods follow this same
		/// build, subscribe and queue pattern.
		/// </summary>
		public virtual void SendCmd_load(Cmd_load.Request.Parameters args, System.Action<Cmd_load.Response> onResponse)
		{
			Cmd_load cmd = new Cmd_load(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_startSession(Cmd_startSession.Request.Parameters args, System.Action<Cmd_startSession.Response> onResponse)
		{
			Cmd_startSession cmd = new Cmd_startSession(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		/// <summary>
		/// Unlike most commands, the product and transaction ids go to the constructor as separate
		/// arguments next to the request parameters.
		/// </summary>
		public virtual void SendCmd_validateIAP(string productId, string transactionId, Cmd_validateIAP.Request.Parameters args, 
			System.Action<Cmd_validateIAP.Response> onResponse)
		{
			Cmd_validateIAP cmd = new Cmd_validateIAP(args, productId, transactionId);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_cheat(Cmd_cheat.Request.Parameters args, 
			System.Action<Cmd_cheat.Response> onResponse)
		{
			Cmd_cheat cmd = new Cmd_cheat(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_cheatChangeMaxOpponentsCount(Cmd_cheatChangeMaxOpponentsCount.Request.Parameters args, System.Action<Cmd_cheatChangeMaxOpponentsCount.Response> onResponse)
		{
			Cmd_cheatChangeMaxOpponentsCount cmd = new Cmd_cheatChangeMaxOpponentsCount(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_cheatChangeBlockingTime(Cmd_cheatChangeBlockingTime.Request.Parameters args, System.Action<Cmd_cheatChangeBlockingTime.Response> onResponse)
		{
			Cmd_cheatChangeBlockingTime cmd = new Cmd_cheatChangeBlockingTime(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_cheatFindOpponents(Cmd_cheatFindOpponents.Request.Parameters args, System.Action<Cmd_cheatFindOpponents.Response> onResponse)
		{
			Cmd_cheatFindOpponents cmd = new Cmd_cheatFindOpponents(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		#endregion

		#region Singleplayer mission commands
		public virtual void SendCmd_startMission(Cmd_startMission.Request.Parameters args, 
			System.Action<Cmd_startMission.Response> onResponse)
		{
			Cmd_startMission cmd = new Cmd_startMission(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_finishMission(Cmd_finishMission.Request.Parameters args, 
			      System.Action<Cmd_finishMission.Response> onResponse)
		{	
			Cmd_finishMission cmd = new Cmd_finishMission(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		#endregion
		
		#region Multiplayer mission commands
		/// <summary>
		/// This command takes no parameters, and its callback takes no response argument.
		/// </summary>
		public virtual void SendCmd_findWGOpponent(System.Action onResponse)
		{
			Cmd_findWGOpponent cmd = new Cmd_findWGOpponent();
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_findOpponent(Cmd_findOpponent.Request.Parameters args, 
			System.Action<Cmd_findOpponent.Response> onResponse)
		{
			Cmd_findOpponent cmd = new Cmd_findOpponent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_startDuel(Cmd_startDuel.Request.Parameters args, 
			System.Action<Cmd_startDuel.Response> onResponse)
		{
			Cmd_startDuel cmd = new Cmd_startDuel(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters args, 
			System.Action<Cmd_finishDuel.Response> onResponse)
		{
			Cmd_finishDuel cmd = new Cmd_finishDuel(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		#endregion
		
		#region Upgrades & purchases
		public virtual void SendCmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args, 
			System.Action<Cmd_buyWeaponUpgrade.Response> onResponse)
		{
			Cmd_buyWeaponUpgrade cmd = new Cmd_buyWeaponUpgrade(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args, 
			System.Action<Cmd_buyBaseUpgrade.Response> onResponse)
		{
			Cmd_buyBaseUpgrade cmd = new Cmd_buyBaseUpgrade(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters args, 
			System.Action<Cmd_buyArmor.Response> onResponse)
		{
			Cmd_buyArmor cmd = new Cmd_buyArmor(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters args,
			System.Action<Cmd_buyWeapon.Response> onResponse)
		{
			Cmd_buyWeapon cmd = new Cmd_buyWeapon(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters args, 
			System.Action<Cmd_buyBaseUnitSet.Response> onResponse)
		{
			Cmd_buyBaseUnitSet cmd = new Cmd_buyBaseUnitSet(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters args, 
			System.Action<Cmd_buyCountable.Response> onResponse)
		{
			Cmd_buyCountable cmd = new Cmd_buyCountable(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_buyItemPack(Cmd_buyItemPack.Request.Parameters args, 
			System.Action<Cmd_buyItemPack.Response> onResponse)
		{
			Cmd_buyItemPack cmd = new Cmd_buyItemPack(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_equipItem(Cmd_equipItem.Request.Parameters args, 
			System.Action<Cmd_equipItem.Response> onResponse)
		{
			Cmd_equipItem cmd = new Cmd_equipItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args, 
			System.Action<Cmd_buyAndOpenMysteryBox.Response> onResponse)
		{
			Cmd_buyAndOpenMysteryBox cmd = new Cmd_buyAndOpenMysteryBox(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters args, 
			System.Action<Cmd_unlockRepeatableMissionsSet.Response> onResponse)
		{
			Cmd_unlockRepeatableMissionsSet cmd = new Cmd_unlockRepeatableMissionsSet(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args, 
			System.Action<Cmd_consumeEnergyItem.Response> onResponse)
		{
			Cmd_consumeEnergyItem cmd = new Cmd_consumeEnergyItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_craftItem(Cmd_craftItem.Request.Parameters args,
			System.Action<Cmd_craftItem.Response> onResponse)
		{
			Cmd_craftItem cmd = new Cmd_craftItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}		
		
		public virtual void SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters args, 
			System.Action<Cmd_setTutorialStep.Response> onResponse)
		{
			Cmd_setTutorialStep cmd = new Cmd_setTutorialStep(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_processAchievement(Cmd_processAchievement.Request.Parameters args, System.Action<Cmd_processAchievement.Response> onResponse)
		{
			Cmd_processAchievement cmd = new Cmd_processAchievement(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_resetAchievements(Cmd_resetAchievements.Request.Parameters args, System.Action<Cmd_resetAchievements.Response> onResponse)
		{
			Cmd_resetAchievements cmd = new Cmd_resetAchievements(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, System.Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			Cmd_leaderboardsSync cmd = new Cmd_leaderboardsSync(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_setGameSettings(Cmd_setGameSettings.Request.Parameters args, System.Action<Cmd_setGameSettings.Response> onResponse)
		{
			Cmd_setGameSettings cmd = new Cmd_setGameSettings(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, System.Action<Cmd_changeNickname.Response> onResponse)
		{
			Cmd_changeNickname cmd = new Cmd_changeNickname(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		/// <summary>
		/// UniquenessDomain and IsTimeCritical are the two values HasDuplicates compares when the
		/// command is an IUniqueCommand. Callers pick the domain that makes two requests count as
		/// the same one, and choose whether a new request may be queued while an earlier one is
		/// already sent.
		/// </summary>
		public virtual void SendCmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters args, System.Action<Cmd_checkPartnerCurrency.Response> onResponse, object domainOfUniqueness, bool isTimeCritical)
		{
			Cmd_checkPartnerCurrency cmd = new Cmd_checkPartnerCurrency(args) { UniquenessDomain = domainOfUniqueness, IsTimeCritical = isTimeCritical };
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_markMailMessagesAsRead(Cmd_markMailMessagesAsRead.Request.Parameters args, System.Action<Cmd_markMailMessagesAsRead.Response> onResponse)
		{
			Cmd_markMailMessagesAsRead cmd = new Cmd_markMailMessagesAsRead(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

        public virtual void SendCmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters args, System.Action<Cmd_ratedOrDeniedButtonPressed.Response> onResponse)
		{
			Cmd_ratedOrDeniedButtonPressed cmd = new Cmd_ratedOrDeniedButtonPressed(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_collectSupply(Cmd_collectSupply.Request.Parameters args, System.Action<Cmd_collectSupply.Response> onResponse)
		{
			Cmd_collectSupply cmd = new Cmd_collectSupply(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters args, 
                                                  System.Action<Cmd_verifyVIPEventReward.Response> onResponse)
		{	
			Cmd_verifyVIPEventReward cmd = new Cmd_verifyVIPEventReward(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters args, 
                                                  System.Action<Cmd_sendDefenseBragMail.Response> onResponse)
		{	
			Cmd_sendDefenseBragMail cmd = new Cmd_sendDefenseBragMail(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		/// <summary>
		/// args is not used; the command is built without parameters.
		/// </summary>
		public virtual void SendCmd_debugGetCgsDetails(Cmd_debugGetCgsDetails.Request.Parameters args, System.Action<Cmd_debugGetCgsDetails.Response> onResponse)
		{
			Cmd_debugGetCgsDetails cmd = new Cmd_debugGetCgsDetails();
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		#endregion
		
		#region Region unlocking commands
		public virtual void SendCmd_buyRegionUnlock(Cmd_buyRegionUnlock.Request.Parameters args, System.Action<Cmd_buyRegionUnlock.Response> onResponse)
		{
			Cmd_buyRegionUnlock buyRegionUnlockCmd = new Cmd_buyRegionUnlock(args);
			buyRegionUnlockCmd.OnResponse += onResponse;
			AddCmdToQueue(buyRegionUnlockCmd);
		}
		#endregion
		
		public virtual void SendCmd_unequipDrone(Cmd_unequipDrone.Request.Parameters args, System.Action<Cmd_unequipDrone.Response> onResponse)
		{
			Cmd_unequipDrone equipDroneCmd = new Cmd_unequipDrone(args);
			equipDroneCmd.OnResponse += onResponse;
			AddCmdToQueue(equipDroneCmd);
		}

		public virtual void SendCmd_saveDoubleCVAMission(Cmd_saveDoubleCVAMission.Request.Parameters args, System.Action<Cmd_saveDoubleCVAMission.Response> onResponse)
		{
			Cmd_saveDoubleCVAMission cmd = new Cmd_saveDoubleCVAMission(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args, System.Action<Cmd_completeDroneTutorial.Response> onResponse)
		{
			Cmd_completeDroneTutorial cmd = new Cmd_completeDroneTutorial(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		
		public virtual void SendCmd_consumeLostDronesRebate(Cmd_consumeLostDronesRebate.Request.Parameters args, System.Action<Cmd_consumeLostDronesRebate.Response> onResponse)
		{
			Cmd_consumeLostDronesRebate cmd = new Cmd_consumeLostDronesRebate(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}
		#endregion
		
		/// <summary>
		/// Returns true if any queued IUniqueCommand has the same runtime type and a domain equal
		/// by object.Equals, so two null domains also match. For a non-time-critical command, a
		/// match in any state blocks it, including one that already got its response and still sits
		/// in the list. For a time-critical command, only a match still PendingForStart blocks it.
		/// Example: an earlier command of the same type and domain is SentAndWaitingForResponse; a
		/// time-critical new one is queued, a non-time-critical one is dropped. The cast to Cmd
		/// always succeeds because the list only holds Cmd objects.
		/// </summary>
		private bool HasDuplicates(IUniqueCommand cmd)
		{
			return cmdQueue.OfType<IUniqueCommand>().Any(other =>
			                                             other.GetType() == cmd.GetType()
			                                             && object.Equals(other.UniquenessDomain, cmd.UniquenessDomain)
			                                             && (!cmd.IsTimeCritical || (other as Cmd).state == CmdState.PendingForStart)
			                                            );
		}
		
		private void AddCmdToQueue(Cmd cmd)
		{
			// A dropped command is only logged: it gets no queuedTime, never enters the list and
			// is never sent.
			if (cmd is IUniqueCommand && HasDuplicates(cmd as IUniqueCommand))
			{
				LoggerSingleton<GlobalLogger>.Info("Duplicating command '{0}' in the queue. Ignoring.", cmd.GetName());
				return;
			}

			// queuedTime comes from the server clock, not the device clock.
			cmd.queuedTime = Env.serverTime.UtcNow;
			cmdQueue.Add(cmd);
		}

		/// <summary>
		/// Meant to be called once per frame; each call starts at most one command, so requests go
		/// out strictly one after another.
		/// </summary>
		public override void Update()
		{
			base.Update();
			
			// Look if there are new commands and send them
			Cmd nextCmdToSend = cmdQueue.FirstOrDefault(cmd => cmd.state == CmdState.PendingForStart);
			bool ongoingCmdsExist = cmdQueue.Exists(cmd => cmd.state == CmdState.SentAndWaitingForResponse);
			
			// Starting waits until no command is SentAndWaitingForResponse, and FirstOrDefault
			// picks the earliest pending entry, so commands are sent in the order they were
			// queued.
			if (nextCmdToSend != null && !ongoingCmdsExist)
			{
				bool connectionIsAllowed = true;
					
				// While the netflow is still busy, nothing is started and the same command is
				// tried again on the next Update.
				if (connectionIsAllowed && !Env.netflow.HasOngoingOperation())
				{
					// Ids are given at send time, not queue time, so they rise in send order: the
					// first command sent gets 0, the next 1, and so on.
					nextCmdToSend.GetRequest().id = globalMsgIndex++;
					// The command's state is not changed here; until it leaves PendingForStart it
					// stays the candidate picked by FirstOrDefault.
					Env.netflow.ExecuteOperation(new ServerRequest(nextCmdToSend));
				}
			}
			
			// Update pre-existing cmds
			foreach (Cmd cmd in cmdQueue.ToArray()) // newly added commands will be handled in next iteration
			{
				// Iterating over a ToArray copy lets cmd.Update add or remove queue entries;
				// changing a List while a foreach runs over it directly would throw
				// InvalidOperationException.
				if (cmd.state == CmdState.SentAndWaitingForResponse)
				{
					cmd.Update();
				}
			}
			
			// Now enable the command queue trimming
			if (cmdQueue.Count > MaxCommandsInMemory)
			{
				// Trimming removes the oldest entries by position, whatever their state. Example:
				// with 1003 entries, RemoveRange(0, 3) drops the first three and leaves 1000.
				cmdQueue.RemoveRange(0, cmdQueue.Count - MaxCommandsInMemory);
			}
		}
		
		/// <summary>
		/// Calls Terminate on every command that has not reached ReceivedResponse, pending ones
		/// included, then clears the list. globalMsgIndex is not reset, so request ids keep rising
		/// after a restart.
		/// </summary>
		public void Restart()
		{
			foreach (Cmd cmd in cmdQueue)
			{
				if (cmd.state != CmdState.ReceivedResponse)
					cmd.Terminate();
			}
			
			cmdQueue.Clear();
		}
		
		/// <summary>
		/// Counts only commands not yet started; a command already sent and awaiting its response
		/// does not make this true.
		/// </summary>
		public bool HasPendingMessages()
		{
			return cmdQueue.Exists(cmd => cmd.state == CmdState.PendingForStart);
		}
		
		/// <summary>
		/// Removes the first entry that List.Remove finds equal to the argument, and does nothing
		/// if there is none.
		/// </summary>
		public void RemoveFromQueue(Cmd cgsCmd)
		{
			cmdQueue.Remove(cgsCmd);
		}

		/// <summary>
		/// Returns the live list itself, so anything a caller adds or removes changes what Update
		/// will send and trim.
		/// </summary>
		public List<Cmd> GetQueue()
		{
			return cmdQueue;
		}

		/// <summary>
		/// Lists both commands waiting to start and commands awaiting a response, in queue order,
		/// so the result is empty only when nothing is queued or in flight.
		/// </summary>
		public List<string> GetPendingCommandNames()
		{
			List<Cmd> pendingCmds = cmdQueue.FindAll(cmd => cmd.state == CmdState.PendingForStart
				|| cmd.state == CmdState.SentAndWaitingForResponse);

			return pendingCmds.ConvertAll(cmd => cmd.GetName());
		}

		#region command queue
		/// <summary>
		/// Commands in insertion order. Entries stay after their response arrives, which is why
		/// HasDuplicates can still match them.
		/// </summary>
		private List<Cmd> cmdQueue;
		#endregion
		
		/// <summary>
		/// Next request id. It is only incremented when a command is actually handed to the
		/// netflow.
		/// </summary>
		private int globalMsgIndex = 0;
		
		#region Constants
		/// <summary>
		/// Upper bound on list length, enforced at the end of each Update call.
		/// </summary>
		private const int MaxCommandsInMemory = 1000;
		#endregion
	}
}
