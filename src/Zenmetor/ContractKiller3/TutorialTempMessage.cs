/*
 * Shows a one-off localized tutorial message for a set time. ShowLocalized only stores the request
 * in static fields. The next TutorialTempMessage to run Start takes the request and shows the
 * message, and Update hides it when the time runs out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialTempMessage : MonoBehaviour
    {
        public TutorialHUD HUD;
        private static bool _needToShow;
        private static string _messageId;
        private static float _showDuration;

        private float _showTimeLeft;

        public static void ShowLocalized(string messageId, float showDuration)
        {
            _messageId = messageId;
            _showDuration = showDuration;
            _needToShow = true;
        }

        void Start()
        {
            if (_needToShow)
            {
                _showTimeLeft = _showDuration;
                HUD.Message.ShowLocalized(_messageId);
                // Clearing the flag means only one instance shows each request.
                _needToShow = false;
            }
        }

        void Update()
        {
            // With a duration of 3, the message hides on the first frame after about 3 seconds; a
            // duration of 0 or less leaves it shown, since Update never starts counting.
            if (_showTimeLeft > 0)
            {
                _showTimeLeft -= Time.deltaTime;
                if (_showTimeLeft <= 0)
                {
                    HUD.Message.Hide();
                }
            }
        }
    }
}
