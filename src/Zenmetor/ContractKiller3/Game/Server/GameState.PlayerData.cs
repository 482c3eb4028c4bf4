/*
 * Serializable plain-data record of per-player progress, counters and timestamps, and some of its
 * fields are rewritten in place by the game-state version converters. Every list field starts as
 * an empty list, so a newly constructed record never holds a null collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3.Game.Server
{
    [System.Serializable]
    public class PlayerData
    {
        public List<string> ActiveLeaderboards = new List<string>();

        /// <summary>
        /// Two completed-mission lists coexist: GameVersionUtils.ClearCompletedMissions empties
        /// both, and the 0.4.0 converter refills only CompletedMissions_02 with the tutorial
        /// missions.
        /// </summary>
        public List<string> CompletedMissions = new List<string>();
        public List<CompletedMissionData> CompletedMissions_02 = new List<CompletedMissionData>();
        public string   CurrentEventName;
        public string   CurrentBracketEventName;
        public string   CurrentBracketEventBracketName;
        public string   CurrentBracketEventBracketRefId;
        public string   LastFinishedEventName;
        public int      APInLastFinishedEvent;
        public List<string> PendingVIPEventRewards = new List<string>();
        public int      CurrentVIPEventHCSpent;
        public DateTime LastLeaderboardSync;
        public int Experience;
        public int IAPsPurchased;
        public float RealMoneySpent;
        public int   EnergyBars;
        public DateTime LastEnergyWaistOrRestore;
        public int   SupplyCount;
        /// <summary>
        /// The 0.3.0 converter sets this to the current Env.serverTime UTC value when it upgrades
        /// an older save.
        /// </summary>
        public DateTime LastTimeOfCollectSupply;
        public int Wins;
        public int Loses;
         
        public DateTime pvpUnBlockTime;
         public DateTime baseAttackedMaxTimeOfFinish;
    }

    [System.Serializable]
    public class RevengedMailData
    {
        public string Id;
    }
}
