/*
 * List entry for one weapon. Init fills the name, icon and stars, and during a tutorial it blocks
 * the upgrade action for a few frames, counted down in Update. OnActivate refreshes the power
 * label and the upgrade button's visibility. OnUpgrade opens the upgrades screen for the player's
 * copy of this weapon.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponPlate : BaseWeaponPlate
    {
        public LabelLocalization Name;

        public LabelLocalization PowerLabel;

        public LabelLocalization TypeLabel;

        public GameObject UpgradeButton;

		public StoreItemIcon Icon;

		public ItemStarsPlate StarsPlate;

		private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

		private int _framesBeforeInit;
		private bool _initialized;

        private PlayerWeaponRef _ref;

        public void Init(PlayerWeaponRef weaponRef)
        {
            _ref = weaponRef;
			base.Init(_ref.type);
			Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_ref.lid);
			Icon.Init(Env.play.GetStoreItemFor(weaponRef));

			_initialized = false;
			_framesBeforeInit = 0;
			// Same countdown as the tree node plates: 5 frames during a tutorial; otherwise
			// OnUpgrade works from the first Update.
			if (TutorialProps.InProgress)
			{
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}

			if (StarsPlate != null)
			{
				StarsPlate.SetCount(weaponRef);
			}
        }

        public void OnActivate()
        {
            UpdateUpgradeButtonVisibility();
            UpdatePower();
        }

        public PlayerWeaponRef Ref
        {
            get { return _ref; }
        }

        public void SetEnabled()
        {
            var list = GetComponentsInChildren<UIButton>();
            foreach (var button in list)
            {
                // Each button is disabled and re-enabled around turning its collider on, so the
                // component's disable and enable handlers run again.
                button.enabled = false;
                button.collider.enabled = true;
                button.enabled = true;
            }
        }

        public UISprite GetUpgradeButtonSprite()
        {
            // Uses the first UIButton found among the children and the first UISprite under it.
            return GetComponentInChildren<UIButton>().GetComponentInChildren<UISprite>();
        }

        void Update()
        {
            if (!_initialized)
            {
                if ((_framesBeforeInit -= 1) <= 0)
                {
                    _initialized = true;
                }
            }
        }

        public void OnUpgrade()
        {
            if (_initialized)
            {
                var descriptor = Env.player.GetWeapon(_ref.id);
                Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>((s) =>
                    (s as UpgradesScreen).Init(descriptor)
                );
            }
        }

        private void UpdatePower()
        {
            var power = Env.play.GetPower(_ref);
            // The label is hidden for zero or negative power, but its text is still set. The value
            // is prefixed with a markup tag before formatting.
            PowerLabel.gameObject.SetActive(power > 0f); 
            PowerLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_POWER_DIGIT", "[5AFFA0]" + power);
        }

        private void UpdateUpgradeButtonVisibility()
        {
            UpgradeButton.gameObject.SetActive(!TutorialProps.HideWeaponUpgrade);
        }
    }
}
