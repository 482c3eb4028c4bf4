/*
 * Waits on the campaign screen until a particular mission starts. The constructor turns a
 * reference-data key into the mission id, and the step completes when MessageMissionStarted
 * reports exactly that id. The subclass below fixes the step and key for one mission.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Wait_For_Mission : TutorialStep_CampaignScreen, MessageMissionStarted.ISubscriber
    {
        readonly string _requiredMissionId;
        bool _requiredMissionLoaded;

        public TutorialStep_Wait_For_Mission(TutorialData.Step tutorialStep, string missionId) : base(tutorialStep)
        {
            // Looked up at construction, so reference data must be loaded before the step is
            // created; the parameter is a key, not the id itself.
            _requiredMissionId = RefUtils.GetString(Env.play.reference, missionId);
        }

        protected override void OnStart()
        {
            base.OnStart();

            _requiredMissionLoaded = false;
            GameMessenger.Get<MessageMissionStarted>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageMissionStarted>().Unsubscribe(this);

            base.OnFinish();
        }

        protected override bool IsComplete()
        {
            return _requiredMissionLoaded;
        }

        public void OnMissionStarted(string missionId)
        {
            if (missionId == _requiredMissionId)
            {
                _requiredMissionLoaded = true;
            }
        }
    }

	#region missions

	/// <summary>
	/// Waits for the mission005 to be loaded.
	/// </summary>
    public class TutorialStep_Wait_For_Mission_005 : TutorialStep_Wait_For_Mission
    {
        /// <summary>
        /// The second argument is a reference-data key that the base constructor resolves to the
        /// mission id.
        /// </summary>
        public TutorialStep_Wait_For_Mission_005() : base(TutorialData.Step.Wait_For_Mission_005, "tutorial_mission_005") { }
    }

	#endregion
}
