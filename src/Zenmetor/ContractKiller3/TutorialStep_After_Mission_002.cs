/*
 * Campaign-screen tutorial step bound to the After_Mission_002 step type.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_002 : TutorialStep_CampaignScreen
    {
        public TutorialStep_After_Mission_002() : base(Game.Server.TutorialData.Step.After_Mission_002)
        {
        }
    }
}
