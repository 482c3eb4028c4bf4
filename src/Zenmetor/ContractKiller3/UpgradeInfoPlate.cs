/*
 * Detail panel for the selected upgrade node. ShowItemInfo copies the node's icon and value text,
 * names its parameter, and sets the tip and buy buttons according to the node's state. Hide only
 * hides the buttons. Init must run first to give the buy buttons their receiver.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(PanelBuyButtons))]
	public class UpgradeInfoPlate : MonoBehaviour
	{
		public Transform IconOffset;
		public LabelLocalization ParamLabel;
		public LabelLocalization ValueLabel;
		public GameObject ItemInfo;
		public LabelLocalization UpgradeTipLabel;
		public Color TipColorRed;
		public Color TipColorGreen;

		private GameObject _icon;

		public PanelBuyButtons BuyButtons;

		protected IParameterInfoProvider _infoProvider;

		public void Init(ButtonBuy.IReceiver receiver)
		{
			BuyButtons.Init(receiver);
		}

		public void ShowItemInfo(StoreItemRef itemRef, UpgradeNodePlate plate, IUpgradableParameterInfoProvider infoProvider)
		{
			ItemInfo.SetActive(true);

			// The plate's world height is compared with the buttons' original position converted
			// to world space. A plate above it shifts the buttons by -170 on y; otherwise they
			// shift by +170.
			bool showButtonsHigher = plate.cachedTransform.position.y > BuyButtons.transform.parent.TransformPoint(BuyButtons.OriginalPosition).y;
			BuyButtons.ShiftPos = new Vector3(0, showButtonsHigher ? -170 : 170);
			BuyButtons.Show();

			SetIcon(plate.Icon.gameObject);

			ParamLabel.nonLocalizedText = infoProvider.GetLocalizedName((plate.Ref as UpgradeRef).parameter_id);
			ValueLabel.nonLocalizedText = plate.ValueLabel.nonLocalizedText;

			// Only an AVAILABLE node gets a store item on the buttons; LOCKED and EARNED pass
			// null. AVAILABLE clears the tip text without resetting its color.
			if (plate.State == TreeNodePlateState.AVAILABLE)
			{
				UpgradeTipLabel.nonLocalizedText = string.Empty;
				BuyButtons.UpdateItem(itemRef);
			}
			else if (plate.State == TreeNodePlateState.LOCKED)
			{
				UpgradeTipLabel.nonLocalizedText = Localization.Strings.GetString("LID_UPGRADE_PREVIOUS_FIRST");
				UpgradeTipLabel.label.color = TipColorRed;
				BuyButtons.UpdateItem(null);
			}
			else if (plate.State == TreeNodePlateState.EARNED)
			{
				ShowUpgradePurchasedLabel();
			}
		}

		public void Hide()
		{
			BuyButtons.Hide();
		}

		public void ShowUpgradePurchasedLabel()
		{
			Debug.Log("ShowUpgradePurchasedLabel");
			UpgradeTipLabel.nonLocalizedText = Localization.Strings.GetString("LID_UPGRADE_PURCHASED");
			UpgradeTipLabel.label.color = TipColorGreen;
			BuyButtons.UpdateItem(null);
		}

		private void SetIcon(GameObject sourceIconToCopy)
		{
			if (_icon != null)
			{
				// The old copy is destroyed so only one clone sits under IconOffset; the node's
				// own icon is cloned, not moved.
				Object.Destroy(_icon);
			}

			_icon = Instantiate(sourceIconToCopy) as GameObject;
			Utils.PlaceUnder(_icon, IconOffset);
		}
	}
}
