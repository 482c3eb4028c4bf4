/*
 * Turns touch drags on this object into camera-look messages and presses into touch messages. Drag
 * deltas are scaled by a degrees-per-dot value, chosen from the reference data by sensitivity
 * level. They are also scaled by the current camera FOV divided by CameraFOV.Value, so a narrower
 * view turns slower. The first drag after each press or release is dropped.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TouchInput : MonoBehaviour, MessageSensitivityChanged.ISubscriber
    {
        private MessageDrag _messageDrag;
        private MessageTouch _messageTouch;
        private Vector2 _pressLastPosition;

        private bool _pressedFirstTime;

        private float _degrees_per_dot;

        private Camera _camera;

        void Awake()
        {
            _messageDrag = GameMessenger.Get<MessageDrag>();
            _messageTouch = GameMessenger.Get<MessageTouch>();
        }

        void Start()
        {
            GameMessenger.Get<MessageSensitivityChanged>().Subscribe(this);
            // Applies the saved level at once, so drags are scaled before any settings change.
            OnSensitivityChanged(Env.play.rules.gameState.gameSettingsData.SensivityLevel);
        }

        void OnDestroy()
        {
            _messageDrag = null;
            _messageTouch = null;
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnSensitivityChanged(int level)
        {
            // Only levels 0 to 2 are handled; any other level keeps the previous value, which is 0
            // before the first match.
            switch (level)
            {
                case 0:
                    _degrees_per_dot = Model.RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_low");
                    break;

                case 1:
                    _degrees_per_dot = Model.RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_medium");
                    break;

                case 2:
                    _degrees_per_dot = Model.RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_high");
                    break;
            }
        }

        public void OnDrag(Vector2 delta)
        {
            // OnPress sets this flag on both press and release, so one drag event after each is
            // skipped.
            if (_pressedFirstTime)
            {
                _pressedFirstTime = false;
                return;
            }

            if (_camera == null)
                _camera = Utils.FindObjectOfType<PlayerCameraController>().Camera;

            // Example: 0.1 degrees per dot, FOV 30 and CameraFOV.Value 60 turn a drag of (10, 0)
            // into (0.5, 0).
            _messageDrag.Send(delta * _degrees_per_dot * _camera.fieldOfView / CameraFOV.Value);
        }

        public void OnPress(bool pressed)
        {
            _pressedFirstTime = true;
            if (pressed)
            {
                // A press sends Clicked and then Pressed, both at the last touch position.
                _messageTouch.Send(MessageTouch.Type.Clicked, UICamera.lastTouchPosition);
                _messageTouch.Send(MessageTouch.Type.Pressed, UICamera.lastTouchPosition);
            }
            else
                _messageTouch.Send(MessageTouch.Type.Released, UICamera.lastTouchPosition);
        }
    }
}
