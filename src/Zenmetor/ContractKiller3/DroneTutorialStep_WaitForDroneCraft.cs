/*
 * Drone tutorial step that waits for the player to press Craft on the drone in the store screen.
 * OnStart hides the back button and disables colliders. On the following frames it selects the
 * drone's store item and shows a story dialog. Closing that dialog sets up the screen: it takes a
 * new collider snapshot, locks selection, unlocks the model rotator and craft button, blinks and
 * points at the button, and routes the craft press to OnCraft. OnCraft consumes the recipe
 * ingredients, grants the drone and marks the step complete.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_WaitForDroneCraft : TutorialStep
    {
        private const string BACKGROUND_NAME = "Background";
        private bool _craftButtonPressed;
        private object _storedCollidersState;
        private UIWidget _craftButtonBackground;

        public DroneTutorialStep_WaitForDroneCraft() : base()
        {
        }

        protected override void OnStart()
        {
            ScreensManager.Instance.TopBoard.BackButton.SetActive(false);
            // Kept so that OnFinish can restore colliders; SetupStoreScreen replaces it with a
            // newer snapshot.
            _storedCollidersState = TutorialColliders.Disable();
            _craftButtonPressed = false;
            // The store screen is found and selected on the next frame, and the dialog follows one
            // frame after that.
            DelayedCall.ExecuteOnNextFrame(SelectDrone);
        }

        protected override void OnFinish()
        {
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_CRAFT);
            TutorialColliders.Restore(_storedCollidersState);
            // Stops the blinking started in SetupStoreScreen and drops the widget reference.
            UIAnimationPresets.StopTutorialBlinking(_craftButtonBackground);
            _craftButtonBackground = null;
        }

        protected override bool IsComplete()
        {
            return _craftButtonPressed;
        }

        private void OnCraft(StoreScreenContent content)
        {
            _craftButtonPressed = true;
            StoreScreenContentDrone droneContent = (StoreScreenContentDrone)content;
            droneContent.PlayFlameEffect(null);
            UpdateIngredients(droneContent);
        }

        private void SelectDrone()
        {
            StoreScreen storeScreen = (StoreScreen)UnityEngine.Object.FindObjectOfType(typeof(StoreScreen));
            storeScreen.SelectAfterUpdate(Env.play.rules.GetDroneTutorialStoreItemRef().item_id);
            DelayedCall.ExecuteOnNextFrame(ShowStoryDialog);
        }

        private void ShowStoryDialog()
        {
            StoryDialog dialog = StoryDialog.Create("LID_STORY_TAP_CRAFT_TITLE", "LID_STORY_TAP_CRAFT_TEXT");
            dialog.SetOnCloseAction(SetupStoreScreen);
        }

        private void SetupStoreScreen()
        {
            // The earlier snapshot is restored before a new Disable, so OnFinish later restores to
            // the state just before this second Disable.
            TutorialColliders.Restore(_storedCollidersState);
            _storedCollidersState = TutorialColliders.Disable();
            ((StoreScreen)ScreensManager.Instance.GetCurrentScreen()).SetSelectionAllowed(false);
            hud.Elements.OnTutorialElementsUpdate();
            ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
            ShowAndUnlock(TutorialElements.ItemType.Craft);
            TutorialElement craftElement = hud.Elements.GetFirst(TutorialElements.ItemType.Craft);
            // The blinking target is the Background child of the craft element, found by name.
            _craftButtonBackground = Utils.FindChildTransform(craftElement.transform, BACKGROUND_NAME).GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(_craftButtonBackground);
            hud.Arrow.PointAt(_craftButtonBackground, UIWidget.Pivot.TopLeft);
            OverwriteCraftHandler();
        }

        private void OverwriteCraftHandler()
        {
            StoreScreen storeScreen = (StoreScreen)ScreensManager.Instance.GetCurrentScreen();
            // The store screen's craft action for the drone is replaced, so a craft press runs
            // OnCraft.
            storeScreen.SetCraftOverrideForDrone(OnCraft);
        }

        private void UpdateIngredients(StoreScreenContentDrone content)
        {
            // Ingredients are consumed before the drone is added, and the content is refreshed
            // afterwards to show the new inventory.
            Env.play.rules.ConsumeIngredients(content.ItemRef.craftRecipe);
            Env.play.rules.AddStoreItemGeneric(content.ItemRef, false);
            content.Refresh();
        }
    }
}
