using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class LeaderboardInfo
    {
        public DateTime start;
        public DateTime end;
        /// <summary>
        /// Game-side key, separate from the TelbeTo name below.
        /// </summary>
        public string leaderboard;
        public string leaderboardTelbeToName; // name of particular leaderboard in TelbeTo
    }
}
