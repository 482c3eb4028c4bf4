/*
 * Decides, on each frame's Update, whether the drone tutorial may start. It accumulates the time
 * spent while a screens manager exists and sets Succeed from a chain of checks that must all pass.
 * No other tutorial may be in progress, the menu must have been present for over two seconds, no
 * dialog may be open, screen switching must be enabled, the campaign screen must not be
 * reorganizing, and there must be enough ingredients for the drone recipe. Init must run before
 * Update so that the recipe is loaded.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStartCondition
    {
        public DroneTutorialStartCondition()
        {
        }

        /// <summary>
        /// With a strict comparison against 2 seconds, about 121 frames in the menu are needed at
        /// 60 frames per second.
        /// </summary>
        private const float MIN_TIME_IN_MENU = 2f;
        private bool _succeed;
        private float _timeInMenu;
        private CraftRecipeRef _recipe;

        public bool Succeed
        {
            get;

            private set;
        }

        public void Init()
        {
            _recipe = Env.play.rules.GetDroneTutorialStoreItemRef().craftRecipe;
        }

        public void Update()
        {
            UpdateTimeInMenu();
            Succeed = CanStart();
        }

        public void Destroy()
        {
            _recipe = null;
        }

        private void UpdateTimeInMenu()
        {
            if (HaveMenu())
            {
                // Time.deltaTime is scaled game time, so menu time under a zero time scale does
                // not count.
                _timeInMenu += Time.deltaTime;
            }
            else
            {
                // Leaving the menu resets the timer, so the two seconds must be continuous.
                _timeInMenu = 0;
            }
        }

        private bool CanStart()
        {
            if (TutorialProps.InProgress)
            {
                return false;
            }
            // Checked before the ScreensManager.Instance calls below, which rely on the manager
            // existing.
            if (!HaveMenu())
            {
                return false;
            }
            if (!HaveEnoughTimeInMenu())
            {
                return false;
            }
            if (HaveAnyDialogs())
            {
                return false;
            }
            if (ScreenSwitchLocked())
            {
                return false;
            }
            if (OnCampaignScreenAndItAnimates())
            {
                return false;
            }
            if (!HaveEnoughPartsToCraft())
            {
                return false;
            }
            return true;
        }

        private bool HaveMenu()
        {
            return ScreensManager.Exists();
        }

        private bool HaveEnoughTimeInMenu()
        {
            return _timeInMenu > MIN_TIME_IN_MENU;
        }

        private bool ScreenSwitchLocked()
        {
            return !ScreensManager.Instance.IsSwitchEnabled;
        }

        private bool HaveAnyDialogs()
        {
            return Singleton.Instance.AreAnyDialogs();
        }

        private bool OnCampaignScreenAndItAnimates()
        {
            PVECampaignScreen screen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
            return screen != null && screen.IsReorganizing;
        }

        private bool HaveEnoughPartsToCraft()
        {
            return Env.play.rules.IsEnoughIngredients(_recipe);
        }
    }
}
