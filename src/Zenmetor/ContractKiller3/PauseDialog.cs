/*
 * Pause menu dialog. Create loads it from a prefab, stores the close callback, sets up the
 * settings selectors, hides forfeit when the tutorial asks, and fills in the objective text. Show
 * subscribes to mission time messages, pauses the sound system, clears Env.isPause and sets
 * Env.pauseMenuShowing; Hide undoes the flag, the sound pause and the subscriptions. Resume, a
 * negative mission time and a confirmed forfeit all hide the dialog and invoke the close callback.
 * A confirmed forfeit also sends an exit input message.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3 {
public class PauseDialog : ModalDialogContent, Message.ISubscriber, MessageMissionTimeRemaining.ISubscriber {
  const string RESOURCE_PATH = "GUI/HUD/Prefabs/PauseDialog";

  public SettingsSelectors SettingsSelectors;
  public UnityEngine.GameObject ButtonExit;
  public LabelLocalization ObjectiveLabel;

  private System.Action _onClose;

  public static PauseDialog Create(System.Action onClose, GameSettingsData settings) {
    PauseDialog pauseDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PauseDialog;
    pauseDialog._onClose = onClose;

    pauseDialog.SettingsSelectors.Init(settings);
    pauseDialog.ButtonExit.gameObject.SetActive(!TutorialProps.HideForfeitInPause);

    pauseDialog.Init();
    return pauseDialog;
  }

  public void OnForfeitClicked() {
    StandardDialog.CreateYesNo(Strings.GetString("LID_QUIT_CONFIRMATION_TITLE"), Strings.GetString("LID_QUIT_CONFIRMATION_MESSAGE"), OnForfeitConfirmed);
  }

  public void OnForfeitConfirmed() {
    Hide();

    LangUtils.InvokeEvent(_onClose);
    GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
  }

  public void OnResumeClicked() {
    // Set here and cleared in Show. PauseHandler.Update reads it to decide whether a pending pause
    // action opens the dialog or resumes.
    Env.isPause = true;
    Env.gameAnalytics.NAV__NAVIGATION("gameplay");
    Close();
  }

  public void OnMissionTimeRemaining(int time) {
    // Only a negative remaining time closes the dialog; zero leaves it open.
    if (time < 0) {
      Close();
    }
  }

  private void Close() {
    Hide();

    LangUtils.InvokeEvent(_onClose);
  }

  /// <summary>
  /// Examples: 5 gives "+5", -3 gives "-3", and 0 gives "+0" when zeroSign is positive or "-0"
  /// otherwise.
  /// </summary>
  static string NumberToString(int number, int zeroSign) {
    if (number < 0) {
      return number.ToString();
    }

    if (number > 0) {
      return "+" + number.ToString();
    }

    return (zeroSign > 0 ? "+" : "-") + number.ToString();
  }

  public override void Init() {
    base.Init();

    if (PrototypeGame.Mission.IsPVP) {
      ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP");
    } else {
      MissionRef mission = PrototypeGame.Mission.Ref;

      switch (PrototypeGame.Mission.Ref.objective) {
        case ObjectiveType.DestroyObject: {
            // The destroy objective's parameter is formatted as a separated price and placed into
            // the template.
            string price = ObjectiveDestroyObject.GetSeparatedPrice(PrototypeGame.Mission.Ref.objective_parameter);

            ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective) , price);
            break;
        }

        // All boss objectives place the localized boss name into the template.
        case ObjectiveType.KillBoss:
        case ObjectiveType.KillBossOnly:
        case ObjectiveType.KillMinionsThenBoss:
        case ObjectiveType.KillBossThenMinions:
        case ObjectiveType.KillBossWithHeadshot:
          ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective), Strings.GetString(PrototypeGame.Mission.Ref.lid_boss_name));
          break;

        case ObjectiveType.PlantBomb:
          // The bomb objective's parameter is placed into the template as it is.
          ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective), PrototypeGame.Mission.Ref.objective_parameter);
          break;


        default:
          // Any other objective uses the template text without arguments.
          ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective);
          break;
      }
    }


    // AddMissingComponent reuses one typing animation on the label, so later Init calls replay it
    // rather than add another.
    UIAnimationTypingTextWithSticking uia = NGUITools.AddMissingComponent<UIAnimationTypingTextWithSticking>(ObjectiveLabel.gameObject);
    uia.Setup(0.4f, 0.2f, 0.5f, 0.5f).ForcePlay();
  }

  public override void Show() {
    base.Show();

    Env.gameAnalytics.NAV__NAVIGATION("pause");

    GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
    SoundManager.SoundManager.Instance.PauseSoundSystem(0.2f);

    Env.isPause = false;
    Env.pauseMenuShowing = true;
  }

  public override void Hide() {
    Env.pauseMenuShowing = false;
    SoundManager.SoundManager.Instance.ResumeSoundSystem(0.2f);
    // Unsubscribing here and again in OnDestroy keeps a hidden or destroyed dialog from receiving
    // mission time messages.
    GameMessenger.UnsubscribeFromAll(this);
    base.Hide();
  }

  private void OnDestroy() {
    GameMessenger.UnsubscribeFromAll(this);
  }
}
}
