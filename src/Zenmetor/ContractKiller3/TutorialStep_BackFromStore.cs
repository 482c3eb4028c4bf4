/*
 * Back-button step with no message that also opens the back-from-store story dialog once the
 * button is set up.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_BackFromStore : TutorialStep_Back
    {
        public TutorialStep_BackFromStore() : base(null)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            StoryDialog.Create("LID_STORY_BACK_FROM_STORE_TITLE", "LID_STORY_BACK_FROM_STORE_TEXT");
        }
    }
}
