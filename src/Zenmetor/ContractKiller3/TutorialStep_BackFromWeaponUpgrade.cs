/*
 * Back-button step with no message that also opens the back-from-upgrade story dialog after the
 * base setup.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_BackFromWeaponUpgrade : TutorialStep_Back
    {
        public TutorialStep_BackFromWeaponUpgrade() : base(null)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            StoryDialog.Create("LID_STORY_BACK_FROM_UPGRADE_TITLE", "LID_STORY_BACK_FROM_UPGRADE_TEXT");
        }
    }
}
