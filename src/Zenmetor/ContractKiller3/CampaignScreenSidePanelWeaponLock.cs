/*
 * Explains why a mission's required weapon power blocks Play and points to the way out. Init looks
 * up the equipped weapon of the required type and compares its maximum reachable power with the
 * mission's requirement. If that maximum is high enough, the panel shows the insufficient-power
 * title and an Upgrade button. Otherwise it shows a purchase title, a Store button and a
 * recommended store item that can reach the required power. Play is always locked, and the two
 * click handlers open the upgrades or store screen.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelWeaponLock : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelWeaponLock";

		public GameObject TitlePlateInsufficient;
		public GameObject TitlePlatePurchase;
		public LabelLocalization TitlePlatePurchaseText;
		public LabelLocalization RecommendedItemName;
		public StoreItemIcon RecommendedItemIcon;
		public GameObject UpgradeWontHelpLabel;
		public GameObject MaxPowerPlate;
		public LabelLocalization MaxPowerLabel;
		public LabelLocalization CurrentPowerLabel;
		public LabelLocalization RequiredPowerLabel;
		public UISprite LineLeft;
		public UISprite LineRight;
		public UIWidget Background;
		public GameObject StoreButton;
		public GameObject UpgradeButton;

		private MissionRef _mission;
		private GameObject _weaponIcon;

		private WeaponType _type;
		private CategoryRef _category;
		private StoreItemRef _recommendedItem;

		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return Create(parentScreen, PREFAB_PATH);
		}

		public override Vector2 GetSize()
		{
			return Background.localSize;
		}

		public override void Init(MissionRef mission, bool cheat)
		{
			_mission = mission;
			_type = mission.weapon_required;

			// Check if weapon exists in equipped weapons
			PlayerWeaponRef weaponRef = Env.play.rules.GetEquippedWeaponByType(_type);
			bool hasRightWeapon = weaponRef != null;
			PlayerWeaponDescriptor weapon = hasRightWeapon ? Env.player.GetWeapon(weaponRef.id) : null;
			int level = hasRightWeapon ? Env.play.GetPower(weapon) : 0;
			// Without an equipped weapon of the type, the level shows 0 and the maximum is -1, so
			// the power check fails for any requirement of zero or more.
			int maxPowerLevel = hasRightWeapon ? Env.play.GetMaxWeaponPower(weaponRef) : -1;

			// Compares the weapon's maximum power, not its current power. With 50 required, a
			// maximum of 60 leads to the upgrade path and a maximum of 40 leads to the store path.
			bool powerDoesAllow = maxPowerLevel >= mission.weapon_power_required;
			string weaponTypeString = Strings.GetString(Env.play.GetWeaponTypeLid(_type));

			_category = Env.play.GetStoreCategoryForWeaponType(_type);
			Assertion.Check(_category != null, "Can't find store category with weapons of type {0}!", _type);

			// Picks, among store items in the weapon category that map to a weapon able to reach
			// the required power, the one with the lowest order value; the result is null if none
			// qualifies.
			if(powerDoesAllow)
				_recommendedItem = null;
			else
				_recommendedItem = Env.play.GetStoreItemsInStore(
						i => i.Get_category_id() == _category.id &&
							 Env.play.reference.Find<PlayerWeaponRef>(i.Get_item_id()) != null &&
							 Env.play.GetMaxWeaponPower(Env.play.reference.Find<PlayerWeaponRef>(i.Get_item_id())) >= mission.weapon_power_required)
					.OrderBy(i => i.Get_order()).FirstOrDefault();
			
			TitlePlatePurchase.gameObject.SetActive(!powerDoesAllow);

			// Reads the flag set on the line above, so the text is filled only on the purchase
			// path. It then depends on whether a weapon of the type is already equipped.
			if(TitlePlatePurchase.gameObject.activeSelf)
			{
				TitlePlatePurchaseText.nonLocalizedText = hasRightWeapon ?
					Strings.GetString("LID_PURCHASE_A_STRONGER_WEAPON") :
					Strings.GetStringFormat("LID_PURCHASE_WEAPON_OF_TYPE", weaponTypeString);
			}

			TitlePlateInsufficient.gameObject.SetActive(powerDoesAllow);
			UpgradeButton.gameObject.SetActive(powerDoesAllow);
			StoreButton.gameObject.SetActive(!powerDoesAllow);
			
			if(weaponRef != null)
				RecommendedItemIcon.Init(Env.play.GetStoreItemFor(weaponRef));
			else
				RecommendedItemIcon.Init(Env.play.GetWeaponTypeIconPath(_type));
			// The icon sits higher and fully opaque on the upgrade path, and lower at 0.72 alpha
			// on the purchase path.
			RecommendedItemIcon.transform.SetLocalY(powerDoesAllow ? 82 : 52);

			var shopStorySprite = RecommendedItemIcon.GetComponent<UIWidget>();
			shopStorySprite.alpha = powerDoesAllow ? 1.0f : 0.72f;

			RecommendedItemName.nonLocalizedText = hasRightWeapon ? Strings.GetString(weaponRef.lid) : weaponTypeString;

			// The upgrade-won't-help note and the maximum-power plate appear only when a weapon is
			// equipped but cannot reach the requirement.
			UpgradeWontHelpLabel.gameObject.SetActive(!powerDoesAllow && hasRightWeapon);

			MaxPowerPlate.gameObject.SetActive(!powerDoesAllow && hasRightWeapon);

			if(MaxPowerLabel.gameObject.activeSelf)
				MaxPowerLabel.nonLocalizedText = Strings.GetStringFormat("LID_MAX_POWER_DIGIT", maxPowerLevel);
			CurrentPowerLabel.nonLocalizedText = level.ToString();
			RequiredPowerLabel.nonLocalizedText = mission.weapon_power_required.ToString();

			// Animations for high quality
			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				// Tittle horizontal line (LineLeft)
				var briefingTitleLineLeft = LineLeft.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>();
				briefingTitleLineLeft.Setup(new Vector2(0.1f, 1), new Vector2(1, 1), 0.3f, 0.3f, EasingType.Linear).ForcePlay();
				
				// Tittle horizontal line (LineRight)
				var briefingTitleLineRight = LineRight.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>();
				briefingTitleLineRight.Setup(new Vector2(0.1f, 1), new Vector2(1, 1), 0.3f, 0.3f, EasingType.Linear).ForcePlay();
			}

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
		}

		/// <summary>
		/// The equipped weapon is looked up again when the screen switches. The Upgrade button is
		/// shown only on the upgrade path, which requires an equipped weapon.
		/// </summary>
		public void OnUpgradeClicked()
		{
			ScreensManager.Instance.SwitchTo<UpgradesScreen>(s =>
			{
				var weaponId = Env.play.rules.GetEquippedWeaponByType(_mission.weapon_required).id;
				(s as UpgradesScreen).Init(Env.player.GetWeapon(weaponId));
			});
		}

		/// <summary>
		/// Opens the store on the weapon category and, if a recommended item was found, selects it
		/// after the store updates.
		/// </summary>
		public void OnStoreClicked()
		{
			if(_category == null) return;

			ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
			{
				(s as StoreScreen).Init(_category.id);
				if (_recommendedItem != null)
					(s as StoreScreen).SelectAfterUpdate(_recommendedItem.Get_item_id());
			});
		}
	}
}
