/*
 * Steers the first upgrade purchase through the tutorial. OnStart disables colliders and the back
 * button, highlights only the soft-currency buy button, and replaces the upgrades screen's buy
 * handler with OnSCBuy. Pressing buy hides the info plate, locks both buy buttons and ends the
 * step. OnFinish restores colliders and announces the soft-currency balance minus the upgrade's
 * price.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>Press buy button on the upgrades screen.</summary>
	public class TutorialStep_WaitForUpgradeBuy : TutorialStep
	{
		bool _buyButtonPressed;
		object _storedCollidersState;

		protected override void OnStart()
		{
			hud.Elements.OnTutorialElementsUpdate();

			_storedCollidersState = TutorialColliders.Disable();

			ShowAndUnlock(TutorialElements.ItemType.SCBuy);

			hud.Focus.FocusOn(TutorialElements.ItemType.SCBuy);
			hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.SCBuy), UIWidget.Pivot.BottomLeft);

			// this item can appear during further attempts of the tutorial
			hud.Elements.SetVisible(TutorialElements.ItemType.HCBuy, false);

			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

			_buyButtonPressed = false;
			OverwriteSCBuyHandler();
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
			hud.Focus.ClearFocus();

			UpdateCurrency();

            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_BUY);
        }

		protected override bool IsComplete()
		{
			return _buyButtonPressed;
		}

		void OnSCBuy()
		{
			Utils.FindObjectOfType<UpgradesScreen>().UpgradeInfoPlate.Hide();
			// Locking both buy elements leaves no way to press buy again while the step finishes.
			hud.Elements.SetLocked(TutorialElements.ItemType.SCBuy, true);
			hud.Elements.SetLocked(TutorialElements.ItemType.HCBuy, true);
			hud.Arrow.Hide();

			_buyButtonPressed = true;
		}

        void OverwriteSCBuyHandler()
        {
            Utils.FindObjectOfType<UpgradesScreen>().BuyButtonOverrideHandler = OnSCBuy;
        }

		void UpdateCurrency()
		{
			string upgradeId = Game.Server.PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference);
			var item = Env.play.reference.GetAll<Model.StoreItemRef>().Find(storeItem => storeItem.item_id == upgradeId);

			// get price here instead of hardcoading some
			int price = Env.play.rules.GetPrice(item, Model.CountableItem.Type.sc);
			// For example, 400 SC and a price of 250 send 150. A price above the balance sends 0
			// after the clamp below, and Inventory is left as it is.
			int envCurrentSCAmount = Env.play.rules.gameState.Inventory.SoftCurrency - price;

            // avoid negative amount of SC
            if (envCurrentSCAmount < 0)
            {
                envCurrentSCAmount = 0;
            }

            MessageCountableAmountChanged msg = GameMessenger.Get<MessageCountableAmountChanged>();
            msg.Send(Model.CountableItem.id(Model.CountableItem.Type.sc), envCurrentSCAmount);
		}
	}
}
