/*
 * Holds session flags and values shared between screens and services, such as whether the rating
 * dialog was shown or the last mission was completed. StartUp and Restart both call Init, which
 * clears these flags and reloads the leaderboard size from reference data.
 */
namespace Services
{
    using System;
    using Zenmetor.ContractKiller3;
    using Zenmetor.ContractKiller3.Model;

    public class StaticData : Service
    {
        public bool LastMissionCompleted;
        public bool MapChangesShowed;
        public Type StartScreenType;
        public bool RateMeShowed;
        public bool NewAttackBattleLogShowed;

        /// <summary>
        /// Init does not reset this callback or NewAttackBattleLogShowed's neighbour
        /// MapChangesShowed alone; it leaves StartScreenOnInit unchanged.
        /// </summary>
        public Action<BaseScreen> StartScreenOnInit;

        public string OpponentName;

        public int MaxPlayersInLeaderboard;

        public StaticData()
        {
        }

        private void Init()
        {
            LastMissionCompleted = false;
            MapChangesShowed = false;
            StartScreenType = null;
            RateMeShowed = false;
            OpponentName = null;
            NewAttackBattleLogShowed = false;

            // Read from the reference key "max_leaderboards_entries", so Env.play.reference must
            // be loaded whenever StartUp or Restart runs.
            MaxPlayersInLeaderboard =
                RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries");
        }

        public override void StartUp()
        {
            base.StartUp();
            Init();
        }

        public void Restart()
        {
            Init();
        }
    }
}
