/*
 * These steps run the rocket part of mission 005. The first step grants one rocket and waits until
 * the HUD enters rocket shooting. The next waits for a fire press, then for any wave-spawned
 * script message. The last takes the granted rocket back out of the inventory and reports the
 * finish once the result dialog closes. Each step subscribes in OnStart and unsubscribes in
 * OnFinish, and completion is read from a flag that the message handlers set.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Completes once the HUD reports the rocket shooting state, meaning the player picked the
    /// rocket button.
    /// </summary>
    public class TutorialStep_Mission_005_ChooseRocket : TutorialStep, MessageHUDState.ISubscriber
    {
        /// <summary>
        /// Cleared in OnStart. It is set only by the HUD state handler.
        /// </summary>
        private bool _inRocketView;

        protected override string Text()
        {
            return "LID_TM_ROCKET";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.LawRocketButton);
            FocusOnRocketButton();
            // The rocket is added before the player can tap, so the rocket button has ammo to
            // select.
            AddRocket();
            // Sends a fire release so a fire press still held from the earlier step does not carry
            // into rocket mode.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);

            StoryDialog.Create("LID_STORY_ROCKET_TITLE", "LID_STORY_ROCKET_TEXT");

            // The flag is reset before subscribing, so only HUD changes after this start can
            // complete the step.
            _inRocketView = false;
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _inRocketView;
        }

        public void OnHUDStateChanged(HUDState state)
        {
            switch (state)
            {
                // Any other HUD state leaves the flag as it is, so once the step is complete it
                // stays complete.
                case HUDState.LawRocketShooting:
                    _inRocketView = true;
                    break;
            }
        }

        private void AddRocket()
        {
            // Adds exactly one rocket, then broadcasts the new total read back from the rules, so
            // HUD counters match the inventory.
            Env.play.rules.gameState.Inventory.AddCountableItem(CountableItem.Type.law_rocket, 1);
            GameMessenger.Get<MessageCountableAmountChanged>().Send(
                CountableItem.id(CountableItem.Type.law_rocket),
                Env.play.rules.GetAmount(CountableItem.Type.law_rocket));
        }

        private void FocusOnRocketButton()
        {
            hud.Message.Show(LocalizedText);
            hud.Focus.FocusOn(TutorialElements.ItemType.LawRocketButton);
            // The arrow anchors at the top-right pivot of the first rocket button widget.
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.LawRocketButton), UIWidget.Pivot.TopRight);
        }
    }

    /// <summary>
    /// Completes on the first fire press after start and reports the rocket analytics step at that
    /// moment.
    /// </summary>
    public class TutorialStep_Mission_005_FireRocket : TutorialStep, MessageInput.ISubscriber
    {
        private bool _firePressed;

        protected override string Text()
        {
            return "LID_TM_BLOW_THEM_UP";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            FocusOnFireButton();
            _firePressed = false;
            GameMessenger.Get<MessageInput>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
            // Sending a fire release on finish stops the fire input from staying pressed after the
            // step ends.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _firePressed;
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            switch (inputType)
            {
                case MessageInput.Type.Fire:
                    // Releases (pressed == false) are ignored, so only a press completes the step.
                    if (pressed)
                    {
                        _firePressed = true;
                        Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T5_ROCKET);
                    }
                    break;
            }
        }

        private void FocusOnFireButton()
        {
            hud.Message.Show(LocalizedText);
            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);
        }
    }


    /// <summary>
    /// Shows the full HUD except consumables and completes on the first WaveSpawned script message
    /// received after start.
    /// </summary>
    public class TutorialStep_Mission_005_WaitForSecondWave : TutorialStep, MessageScript.ISubscriber
    {
        protected override void OnStart()
        {
            ShowAll();
            HideConsumables();
            _secondWaveSpawned = false;

            GameMessenger.Get<MessageScript>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageScript>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _secondWaveSpawned;
        }

        //  MessageScript.ISubscriber implementation
        //  ========================================

        public void OnScriptMessage(MessageScript.Type messageType)
        {
            switch (messageType)
            {
                case MessageScript.Type.WaveSpawned:
                    // Any WaveSpawned message counts. The handler does not count waves.
                    _secondWaveSpawned = true;
                    break;
            }
        }

        private bool _secondWaveSpawned;
    }


    /// <summary>
    /// Waits for the level to end. On start it removes one rocket from the inventory and broadcasts
    /// the remaining count, undoing the rocket granted by the choose step.
    /// </summary>
    public class TutorialStep_Mission_005_Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            string id = CountableItem.id(CountableItem.Type.law_rocket);
            // Example: if the choose step raised the count from 0 to 1, consuming one here returns
            // it to 0 and the message carries 0.
            Env.play.rules.gameState.Inventory.ConsumeItem(id, 1);
            GameMessenger.Get<MessageCountableAmountChanged>().Send(
                id,
                Env.play.rules.gameState.Inventory.GetCountableItemCount(id));
        }

        protected override void OnResultDialogClosed()
        {
            // Analytics is reported only after the result dialog closes, not when gameplay ends.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T5_FINISH);
        }
    }
}
