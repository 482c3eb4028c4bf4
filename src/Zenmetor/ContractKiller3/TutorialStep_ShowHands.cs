/*
 * Teaches camera dragging. It shows only the hands widget and the hint, hides the crosshair, and
 * records the look direction at start. It completes once the player's look direction has turned at
 * least a reference-defined angle away from that start direction.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_ShowHands : TutorialStep
    {
        protected override string Text()
        {
            return "LID_TM_HANDS";
        }

        protected override void OnStart()
        {
            HideAll();
            hud.Hands.Show();
            hud.Message.Show(LocalizedText);
            GameMessenger.Get<MessageCrosshairVisibility>().Send(false);

            // The angle threshold is read from the reference data key
            // "tutorial_hands_rotation_angle".
            _neededAngleDifference = RefUtils.GetFloat(Env.play.reference, "tutorial_hands_rotation_angle");
            _initialLookVector = PlayerLookVector;
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageCrosshairVisibility>().Send(true);
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_DRAG_CAMERA);
        }

        protected override bool IsComplete()
        {
            // Without gameplay there is no protagonist to read, so the step waits instead of
            // completing.
            if (!GameplayController.Present)
                return false;
            // Vector3.Angle gives degrees from 0 to 180 in any direction. Example: with a
            // threshold of 30, turning 45 degrees completes the step and turning 20 does not.
            return Vector3.Angle(_initialLookVector, PlayerLookVector) >= _neededAngleDifference;
        }

        private Vector3 PlayerLookVector
        {
            get
            {
                return GameplayController.PlayerController.Protagonist.lookingBehaviour.lookDirection;
            }
        }

        private float _neededAngleDifference;
        private Vector3 _initialLookVector;
    }
}
