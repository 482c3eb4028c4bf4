using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
	/// Waiting for X completed missions.
    /// Number of missions is stored in the reference data.
    /// </summary>
	public class TutorialStep_WaitForSomeMissions : TutorialStep_WaitForCompletedMissions
    {
        private const string MISSIONS_COUNT_REF_NAME = "tutorial_missions_count_before_pvp";

        public TutorialStep_WaitForSomeMissions()
			: base(TutorialData.Step.WaitForSomeMissions)
        {
        }

        protected override int GetMissionsToCompleteCount()
        {
            // This runs from the base constructor, so a reference value that is not an integer
            // makes int.Parse throw at construction.
            return int.Parse(RefUtils.GetString(Env.play.reference, MISSIONS_COUNT_REF_NAME));
        }
	}
}
