/*
 * Decides whether to show the rating dialog after a mission. The decision uses store support, the
 * saved rating state, session flags in StaticData and a per-mission trigger.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Plugins.AInAppPurchase;

    public class RateMe : Service
    {
        public RateMe()
        {
        }

        /// <summary>
        /// Each check returns early. The dialog appears only if the store supports rating and the
        /// player has neither rated nor declined. The last mission must also be completed, the
        /// dialog not shown since StaticData was reset, and rate_me_trigger set on the last played
        /// mission.
        /// </summary>
        public void TryToShow()
        {
            if (!AIAP_Wrapper.Instance.IsSupported(StoreCapability.RATE))
                return;

            if (Env.play.rules.gameState.RatedOrDenied)
                return;

            if (!Env.staticData.LastMissionCompleted)
                return;

            if (Env.staticData.RateMeShowed)
                return;

            var missionRef = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);
            if (!missionRef.rate_me_trigger)
                return;

            RateMeDialog.Create();
            // The flag stops later calls from showing the dialog again until StaticData.Init
            // clears it.
            Env.staticData.RateMeShowed = true;
        }


    }
}
