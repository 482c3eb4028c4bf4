/*
 * Shows an empty weapon slot with its type's icon and name, and opens the matching store category
 * when the store button is pressed. Init resets the plate and, during the tutorial, starts a short
 * frame countdown; Update runs it down, and OnStore ignores presses until it ends.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class WeaponPlateEmpty : BaseWeaponPlate
    {
        private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

        public LabelLocalization TypeLabel;
        public Transform IconOffset;
        public GameObject StoreButton;

        private int _framesBeforeInit;
        private bool _initialized;

        private GameObject _weaponTypeIcon;
        private WeaponType _type;

        public override void Init(WeaponType type)
        {
            base.Init(type);
            _type = type;
            _initialized = false;
            _framesBeforeInit = 0;

            // Outside the tutorial the counter is 0, so the first Update takes it to -1 and
            // initializes. In the tutorial, 5 counts down through 4, 3, 2, 1 and 0, so it
            // initializes on the fifth Update.
            if (TutorialProps.InProgress)
                _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;

            // Init never reactivates the button, so it stays hidden on later Inits even after the
            // store unlocks.
            if (TutorialProps.StoreLocked)
                StoreButton.SetActive(false);

            // Drops the icon from an earlier Init so that repeated Inits do not stack icons.
            if (_weaponTypeIcon != null)
            {
                Destroy(_weaponTypeIcon);
                _weaponTypeIcon = null;
            }

            // For none, no icon is made and TypeLabel keeps whatever text it already had.
            if (_type != WeaponType.none)
            {
                _weaponTypeIcon = Utils.LoadAndInstantiate(Env.play.GetWeaponTypeIconPath(_type));
                Utils.PlaceUnder(_weaponTypeIcon, IconOffset);

                TypeLabel.nonLocalizedText = Localization.Strings.GetString(Env.play.GetWeaponTypeLid(_type));
            }
        }

        public void SetEnabled()
        {
            foreach (UIButton button in GetComponentsInChildren<UIButton>())
            {
                // Each button component is switched off and on again, with its collider enabled in
                // between.
                button.enabled = false;
                button.collider.enabled = true;
                button.enabled = true;
            }
        }

        private void Update()
        {
            if (!_initialized)
                if (--_framesBeforeInit <= 0)
                    _initialized = true;
        }

        public void OnStore()
        {
            if (!_initialized)
                return;

            var category = Env.play.GetStoreCategoryForWeaponType(_type);
            Assertion.Check(category != null, "Can't find store category with weapons of type {0}!", _type.ToString());

            ScreensManager.Instance.SwitchTo<StoreScreen>(s => (s as StoreScreen).Init(category.id));
        }
    }
}
