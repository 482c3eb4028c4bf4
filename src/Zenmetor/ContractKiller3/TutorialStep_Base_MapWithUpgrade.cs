/*
 * Landing-screen step for BaseWithUpgrade that blocks colliders from OnPrepare, before the screen
 * is checked or loaded, until OnFinish restores them ahead of the base cleanup.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Base_MapWithUpgrade : TutorialStep_LandingScreen
    {
        object _storedCollidersState;

        public TutorialStep_Base_MapWithUpgrade() : base(Game.Server.TutorialData.Step.BaseWithUpgrade)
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

        /// <summary>
        /// Set to true, so the screen check in the Menu level does not require the landing screen
        /// to be current.
        /// </summary>
        protected override bool IgnoreIfOnAnotherScreen
        {
            get { return true; }
        }
    }
}
