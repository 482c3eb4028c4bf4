/*
 * Serializable body types for server notifications. They cover a currency gain, defense brag text,
 * defense outcome and stolen amounts, an attack's RewardData with a bot id, and PVP event finish
 * or lost-duel notices.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CurrencyNotifyBody
    {
        public int gainHc;
    }

    [Serializable]
    public class DefenseBragBody
    {
        public string defenseMailId;
        public string text;
    }

    [Serializable]
    public class DefenseBody
    {
        public bool hadAttackedByRevenge;
        public bool hadWin;
        public int vp;
        /// <summary>
        /// Stolen amounts are kept separately for vault and supply, the same split RewardData uses
        /// for third currency.
        /// </summary>
        public int tcVaultStolen;
        public int tcSupplyStolen;
        public string drone;
    }

    [Serializable]
    public class AttackBody
    {
        public RewardData data;
        public string botId;
    }

    [Serializable]
    public class PVPEventFinishedBody
    {
        public string leaderboard;
        public long leaderboardRank;
    }

    /// <summary>
    /// Inherits leaderboard and leaderboardRank and adds only the bracket id.
    /// </summary>
    [Serializable]
    public class PVPBracketEventFinishedBody : PVPEventFinishedBody
    {
        public string bracketId;
    }

    [Serializable]
    public class PVPEventLostDuelBody
    {
        public string eventName;
    }
}
