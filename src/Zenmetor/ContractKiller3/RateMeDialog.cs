/*
 * Rate prompt dialog. Rating and declining both notify Env.play and destroy the dialog, and rating
 * also launches the rate flow; remind only destroys it.
 */
namespace Zenmetor.ContractKiller3 {
  public class RateMeDialog : ModalDialogContent {
    const string RESOURCE_PATH = "GUI/Menu/Prefabs/RateMeDialog";

    public static RateMeDialog Create() {
      RateMeDialog rateMeDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RateMeDialog;
      rateMeDialog.Init();

      return rateMeDialog;
    }

    public void OnRateTapped() {
      OnRatedOrDenied();

      AIAP_Wrapper.Instance.LaunchRateGame();
    }

    public void OnRemindTapped() {
      Destroy();
    }

    public void OnDontRemindTapped() {
      OnRatedOrDenied();
    }

    private void OnRatedOrDenied() {
      Env.play.OnRatedOrDeniedButtonPressed();

      Destroy();
    }
  }
}
