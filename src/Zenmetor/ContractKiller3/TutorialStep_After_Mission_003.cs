/*
 * Campaign-screen tutorial step bound to the After_Mission_003 step type.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_003 : TutorialStep_CampaignScreen
    {
        public TutorialStep_After_Mission_003() : base(Game.Server.TutorialData.Step.After_Mission_003)
        {
        }
    }
}
