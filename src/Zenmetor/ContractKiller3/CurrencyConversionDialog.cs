/*
 * Modal dialog about a missing amount of sc or tc that offers an hc purchase instead. Create
 * builds it from the prefab. Init picks a message and an optional redirect button, animates the
 * missing count and adds an hc buy button. onClose receives true after a passing hc check and
 * false from Close. The redirect buttons destroy the dialog and switch screens without calling
 * onClose.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CurrencyConversionDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/CurrencyConversionDialog";
		public LabelLocalization Title;
		public LabelLocalization Title2;

		public LabelLocalization MissingValue;
		public GameObject CurrencyTC;
		public GameObject CurrencySC;

		public Transform BuyButtonOffset;
		public GameObject GoToPVPButton;
		public GameObject GoToBaseUpgradeButton;

		System.Action<bool> _onClose;

		public static CurrencyConversionDialog Create(CountableItem.Type currency, int count, int hcPrice, bool findingOpponent, System.Action<bool> onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CurrencyConversionDialog;
			dialog.Init(currency, count, hcPrice, findingOpponent, onClose);
			return dialog;
		}

		void Init(CountableItem.Type currency, int count, int hcPrice, bool findingOpponent, System.Action<bool> onClose)
		{    
			_onClose = onClose;
			Title.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TITLE");

			bool isTC = false;
			bool needToPVP =false;
			// For example, a tc count of 5000 with maxVaultForSupply at 3000 takes this branch and
			// shows the base-upgrade button.
			if (currency == CountableItem.Type.tc && count > Env.supplyCollector.maxVaultForSupply)//Go to base upgrade
			{
				isTC = true;
				Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT_TC_UPGRADE_VAULT");
			}
			else if (currency == CountableItem.Type.tc && !findingOpponent)//Go to PvP
			{
				needToPVP = true;
				Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT_TC_GO_TO_PVP");
			}

			// sc, and tc within the cap while finding an opponent, fall through to the generic
			// text.
			if(!isTC && !needToPVP)
			{
				Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT");
			}

			GoToPVPButton.SetActive(needToPVP && !TutorialProps.PvPLocked);
			GoToBaseUpgradeButton.SetActive(isTC);

			UIAnimationPresets.SetCountAndAnimate(MissingValue, count, f => f.ToString("n0"));
			CurrencyTC.gameObject.SetActive(currency == CountableItem.Type.tc);
			CurrencySC.gameObject.SetActive(currency == CountableItem.Type.sc);

			StoreBuyButton.CreateButton(BuyButtonOffset, CountableItem.Type.hc, hcPrice, 0, () =>
				{
					// The hc balance is checked on click, not when the dialog opens. On failure
					// the dialog stays open and a buy-failure message is sent.
					if (Env.play.rules.HasEnoughCurrency(CountableItem.Type.hc, hcPrice))
					{
						Destroy();
						onClose(true);
					}
					else
					{
						Env.play.ShowInsufficiencyOf(CountableItem.Type.hc);
						GameMessenger.Get<MessageBuyOperationFailed>().Send();
					}
				});

			// The base dialog init runs last, after all content is set.
			base.Init();
		}

		public void Close()
		{
			// Here the callback runs before the dialog is destroyed, the reverse of the order in
			// the buy path.
			_onClose(false);
			Destroy();
		}

		public void OnGoToPvpClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
		}

		public void OnGoToBaseUpgradeClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()));
		}
	}
}
