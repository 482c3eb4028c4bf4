/*
 * Owns the pause dialog for a scene. Start creates it, hides it and subscribes to input messages.
 * A pressed Pause input freezes play time, shows the dialog and broadcasts pause start. The
 * dialog's close callback pops the time scale and broadcasts pause finish. Update also turns a
 * pending Env.pauseAction into opening or resuming, depending on Env.isPause.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
  public class PauseHandler : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber {
    private PauseDialog _pauseDialog;
    private bool _active;

    void Start() {
      _pauseDialog = PauseDialog.Create(OnClose, Env.play.rules.gameState.gameSettingsData);

      GameMessenger.Get<MessageInput>().Subscribe(this);
      _pauseDialog.Hide();

      _active = false;
    }

    private void OnDestroy() {
      GameMessenger.UnsubscribeFromAll(this);
    }

    public void OnInput(MessageInput.Type inputType, bool pressed) {
      if (pressed && inputType == MessageInput.Type.Pause && _pauseDialog != null && !_active) {
        Env.playTime.PushTimeScale(0);
        _pauseDialog.Show();
        // Stops repeated Pause presses from pushing a second time scale before OnClose pops the
        // first.
        _active = true;

        GameMessenger.Get<MessagePauseStarted>().Send();
      }
    }

    void OnClose() {
      _active = false;
      Env.playTime.PopTimeScale();

      GameMessenger.Get<MessagePauseFinished>().Send();
    }

    void Update() {
      if (Env.isPause && Env.pauseAction) {
        OnInput(MessageInput.Type.Pause, true);
        Env.pauseAction = false;
      } else if (!Env.isPause && Env.pauseAction) {
        _pauseDialog.OnResumeClicked();
        Env.pauseAction = false;
      }
    }
  }
}
