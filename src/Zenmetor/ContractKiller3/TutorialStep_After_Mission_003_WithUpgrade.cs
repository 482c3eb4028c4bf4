/*
 * Campaign-screen tutorial step bound to the After_Mission_003_WithUpgrade step type.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_003_WithUpgrade : TutorialStep_CampaignScreen
    {
        public TutorialStep_After_Mission_003_WithUpgrade() : base(Game.Server.TutorialData.Step.After_Mission_003_WithUpgrade)
        {
        }
    }
}
