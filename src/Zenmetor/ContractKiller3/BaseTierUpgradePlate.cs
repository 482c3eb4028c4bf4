/*
 * Shows one base-tier upgrade either as a locked notice or as a purchasable offer. The buy buttons
 * come from the PanelBuyButtons component on the same object. Awake registers the plate as the
 * buttons' receiver. Init picks the view from the rules' lock check, and Refresh reruns Init with
 * the stored screen and upgrade. A button press sends the purchase through Env.play, with the
 * screen's Buy as the callback.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent (typeof(PanelBuyButtons))]
	public class BaseTierUpgradePlate : MonoBehaviour, ButtonBuy.IReceiver
	{
		#region Prefab Setup
		public GameObject AvailableGroup;
		public GameObject LockedGroup;
		
		public LabelLocalization AvailableTitle;
		
		public Transform IconOffset;
		
		public LabelLocalization LockedTitle;
		public LabelLocalization LockedInfo;

		#endregion
		
		private PanelBuyButtons _buyButtons;

		private UpgradesScreen _screen;
		private UpgradeRef _upgradeRef;
		private UpgradesIcon _icon;
		protected float _maxValue;

		private void Awake()
		{
			_buyButtons = GetComponent<PanelBuyButtons>();
			_buyButtons.Init(this);
		}

		public void Init(UpgradesScreen screen, UpgradeRef upgrade)
		{
			_upgradeRef = upgrade;
			_screen = screen;

			// A null upgrade only hides the buttons at once; the groups, titles and icon keep
			// whatever state the last call left.
			if (upgrade == null)
			{
				_buyButtons.HideInstant();
			}
			else
			{
				_buyButtons.Show();
				if (Env.play.rules.IsUpgradeLocked(upgrade.id))
				{
					AvailableGroup.gameObject.SetActive(false);
					LockedGroup.gameObject.SetActive(true);
					// The locked title names the next tier while the info names the current one.
					// For tier 2 the title is formatted with 3, the requirement with 2, and the
					// icon comes from the tier 3 path.
					LockedTitle.nonLocalizedText = Localization.Strings.GetStringFormat("LID_BASE_TIER", upgrade.tier + 1);
					LockedInfo.nonLocalizedText = Localization.Strings.GetStringFormat("LID_REQUIRES_ALL_UPGRADES", upgrade.tier);

					InitIcon(BaseDescriptor.GetUpgradeIconPath(upgrade.tier + 1));
				}
				else
				{
					AvailableGroup.gameObject.SetActive(true);
					LockedGroup.gameObject.SetActive(false);
					AvailableTitle.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TIER_BASE_ALL_STATS_INCREASED", upgrade.tier+1);

					_buyButtons.UpdateItem(Env.play.rules.GetStoreItemOf(_upgradeRef.id));
					// Passing null removes any icon left from an earlier locked view and loads
					// none.
					InitIcon(null);
				}
			}
		}

		public void Refresh()
		{
			Init(_screen, _upgradeRef);
		}

		public void OnBuyButtonPressed(CountableItem.Type currency, int price)
		{
			Env.play.TryToBuy(Env.play.rules.GetStoreItemOf(_upgradeRef.id), currency, price, true, _screen.Buy);
		}

		private void InitIcon(string path)
		{
			// The previous icon instance is destroyed first, so repeated Init calls don't stack
			// icons under IconOffset.
			if (_icon != null)
			{
				GameObject.Destroy(_icon.gameObject);
			}
			if (!string.IsNullOrEmpty(path))
			{
				_icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
				_icon.ToggleArrows(false);
				Utils.PlaceUnder(_icon.gameObject, IconOffset);
			}
		}
	}
}
