/*
 * Guides the player to buy the assault weapon in the store. OnStart blocks the back button and
 * colliders, then defers weapon selection by a frame. SelectWeapon asks the store to select the
 * assault weapon and defers again to SetupStoreScreen, which locks selection, highlights the buy
 * button and installs OnSCBuy as the buy override. Pressing buy marks the step complete and
 * announces the soft-currency balance reduced by the weapon's price.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>Select assault in store and press buy button.</summary>
	public class TutorialStep_WaitForAssaultBuy : TutorialStep
	{
		bool _buyButtonPressed;
		object _storedCollidersState;

        protected override void OnStart()
        {
			ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
            _storedCollidersState = TutorialColliders.Disable();
			
			_buyButtonPressed = false;

            // store screen can be switched on the next frame, so process it there.
            DelayedCall.ExecuteOnNextFrame(SelectWeapon);
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);
            hud.Focus.ClearFocus();

            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_BUY);
        }

        protected override bool IsComplete()
		{
			return _buyButtonPressed;
		}

		void OnSCBuy()
		{
			Hide(TutorialElements.ItemType.SCBuy);
			_buyButtonPressed = true;
            UpdateCurrency();
		}

        void SelectWeapon()
        {
            StoreScreen store = UnityEngine.Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            store.SelectAfterUpdate(Game.Server.PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference));
            DelayedCall.ExecuteOnNextFrame(SetupStoreScreen);
        }

        void SetupStoreScreen()
        {
            // Restoring before disabling again replaces the saved state with a fresh one.
            // Disabling alone would overwrite it with the already-disabled state, and OnFinish
            // could no longer return the original colliders.
            TutorialColliders.Restore(_storedCollidersState);
            _storedCollidersState = TutorialColliders.Disable();

            var store = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
            store.SetSelectionAllowed(false);

			hud.Elements.OnTutorialElementsUpdate();

			ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
			ShowAndUnlock(TutorialElements.ItemType.SCBuy);

			hud.Focus.FocusOn(TutorialElements.ItemType.SCBuy);
			hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.SCBuy), UIWidget.Pivot.TopLeft);

            OverwriteSCBuyHandler();
        }

        void OverwriteSCBuyHandler()
        {
            StoreScreen store = UnityEngine.Object.FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            store.SetSCBuyOverride(OnSCBuy);
        }

		void UpdateCurrency()
		{
			string weaponId = Game.Server.PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference);
			var item = Env.play.reference.GetAll<StoreItemRef>().Find(storeItem => storeItem.item_id == weaponId);

			// get price here instead of hardcoading some
			int price = Env.play.rules.GetPrice(item, CountableItem.Type.sc);
			// Only a message carries this amount; Inventory is not changed here. For example, 500
			// SC and a price of 300 give 200, while 100 SC and the same price give -200, which is
			// clamped to 0 below.
			int fakeCurrentSCAmount = Env.play.rules.gameState.Inventory.SoftCurrency - price;

            // avoid negative amount of SC
            if (fakeCurrentSCAmount < 0)
            {
                fakeCurrentSCAmount = 0;
            }

			MessageCountableAmountChanged msg = GameMessenger.Get<MessageCountableAmountChanged>();
            msg.Send(CountableItem.id(CountableItem.Type.sc), fakeCurrentSCAmount);
		}
	}
}
