/*
 * Drives the drone tutorial step that waits for the player to equip a drone in the store. OnStart
 * narrows input to the model rotator and Equip button, makes the button's Background widget blink
 * with the HUD arrow on it, and swaps the store's drone equip action for OnEquip. OnEquip does the
 * equip itself, tidies the HUD and opens a story dialog. IsComplete reads the flag that OnEquip
 * sets, and OnFinish undoes the collider, selection and blinking changes.
 */
using System.Linq.Expressions;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_WaitForDroneEquip : TutorialStep
    {
        const string BACKGROUND_NAME = "Background";

        bool _storyDialogClosed = false;
        object _storedCollidersState;
        UIWidget _equipButtonBackground;

        public DroneTutorialStep_WaitForDroneEquip() {}

        protected override void OnStart()
        {
            ScreensManager.Instance.TopBoard.BackButton.SetActive(false);

            // Re-collects the tutorial elements first, so the GetFirst lookup below sees the store
            // widgets now in the hierarchy.
            hud.Elements.OnTutorialElementsUpdate();

            // The returned state is kept for OnFinish, which hands it back to
            // TutorialColliders.Restore.
            _storedCollidersState = TutorialColliders.Disable();

            ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
            ShowAndUnlock(TutorialElements.ItemType.Equip);

            // GetFirst indexes a dictionary, so this throws if no Equip element was collected.
            var equipButton = hud.Elements.GetFirst(TutorialElements.ItemType.Equip);
            _equipButtonBackground = equipButton.transform.FindChildTransform(BACKGROUND_NAME).GetComponent<UIWidget>();
            UIAnimationPresets.StartTutorialBlinking(_equipButtonBackground);

            hud.Arrow.PointAt(_equipButtonBackground, UIWidget.Pivot.TopLeft);

            _storyDialogClosed = false;

            // Done last, after the HUD is set up; it needs a StoreScreen object to exist in the
            // scene.
            OverwriteEquipHandler();
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_ACTIVATE);

            TutorialColliders.Restore(_storedCollidersState);

            // Selection is re-allowed only when the store is still the current screen; on any
            // other screen nothing changes.
            var storeScreen = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;

            if (storeScreen != null) {
                storeScreen.SetSelectionAllowed(true);
            }

            UIAnimationPresets.StopTutorialBlinking(_equipButtonBackground);
            _equipButtonBackground = null;
        }

        protected override bool IsComplete()
        {
            return _storyDialogClosed;
        }

        private void OnEquip(StoreScreenContent content)
        {
            _storyDialogClosed = true;

            Env.play.rules.EquipItem(content.ItemRef.Get_item_id());
            content.Refresh();

            hud.Focus.ClearFocus();
            hud.Message.Hide();
            hud.Arrow.Hide();
            ScreensManager.Instance.TopBoard.BackButton.SetActive(true);

            ShowStoryDialog();
        }

        private void ShowStoryDialog() {
            var storyDialog = StoryDialog.Create("LID_STORY_DRONE_TUTORIAL_COMPLETE_TITLE", "LID_STORY_DRONE_TUTORIAL_COMPLETE_TEXT");
            storyDialog.SetOnCloseAction(delegate { _storyDialogClosed = true; });
        }

        private void OverwriteEquipHandler() {
            var storeScreen = Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            storeScreen.SetEquipOverrideForDrone(OnEquip);
        }
    }
}
