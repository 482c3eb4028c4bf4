/*
 * Waits for the base category screen as its base step does, but disables tutorial colliders while
 * it runs and shows its own landing message.
 */
namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_WaitForBaseCategoryScreen : TutorialStep_Base_WaitForBaseCategoryScreen
    {
        /// <summary>
        /// Opaque state returned by TutorialColliders.Disable and handed back to Restore in
        /// OnFinish.
        /// </summary>
        private object _storedCollidersState;

        public DroneTutorialStep_WaitForBaseCategoryScreen() : base()
        {
        }

        protected override void OnPrepare()
        {
            base.OnPrepare();
            _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
            base.OnFinish();
        }

        protected override string LandingScreenMessage
        {
            get
            {
                return "LID_TM_TAP_BASE_TO_SEE_OPTIONS";
            }
        }
    }
}
