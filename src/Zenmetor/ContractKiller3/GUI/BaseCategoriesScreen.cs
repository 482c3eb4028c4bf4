/*
 * Menu screen for the base section with two plates: one opens the upgrades screen for the equipped
 * base, the other opens the store in drone mode. Each activation refreshes the drone badge and
 * replays both plates' appear animations.
 */
namespace Zenmetor.ContractKiller3.GUI {
  public class BaseCategoriesScreen : BaseScreen, IPurchaisingScreen {
    public BadgeVisual DroneBadge;
    public CategoryPlateVisual DronesPlate;
    public CategoryPlateVisual BasePlate;

    public override string TopPanelTitle {
      get {
        return "LID_BASE_CATEGORIES_SCREEN_TITLE";
      }
    }

    public override BottomBoard.Category BottomBoardCategory {
      get {
        return BottomBoard.Category.Base;
      }
    }

    public override bool IsCached() {
      return true;
    }

    protected override void OnActivate() {
      RefreshDroneBadge();

      DronesPlate.PlayAppearAnimation();
      BasePlate.PlayAppearAnimation();
    }

    public void OnBaseSelected() {
      ScreensManager.Instance.SwitchTo<UpgradesScreen>(delegate (BaseScreen s) {
        (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor());
      }, false);
    }

    public void OnDronesSelected() {
      ScreensManager.Instance.SwitchTo<StoreScreen>(delegate (BaseScreen s) {
               (s as StoreScreen).InitAsDrones();
             });
    }

    private void RefreshDroneBadge() {
      int count = Env.play.GetDroneBadgeCount();
      // A count of 3 passes "3" as the badge text; a count of zero or less passes null instead of
      // "0".
      DronesPlate.RefreshBadge(count > 0 ? count.ToString() as string : null, null, null);
    }
  }
}
