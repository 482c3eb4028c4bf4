/*
 * Makes a unit plate part act as an action button. Hide and OnShow go through the plate's
 * ActionButtonController. SetVisibility drives the attached HUDElementVisibility. Throw, called on
 * button press, sends MessageUsableWeaponPressed with the plate's host, but only while the element
 * is fully visible. Awake must run first, since it resolves both references.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public abstract class ActionButtonPlatePart : UnitPlatePart
    {
        //  Fields
        //   ||
        //  \||/
        //   \/
        private HUDElementVisibility _hudElementVisibility;

        // UnitPlatePart method impelementation
        //  |                                  |
        // \|/                                \|/
        //  V                                  V
        protected override void Awake()
        {
            base.Awake();

            // Expects the UnitPlate on the transform three levels above this part.
            _plate = this.transform.parent.parent.parent.GetComponent<UnitPlate>();
            _hudElementVisibility = this.transform.GetComponent<HUDElementVisibility>();
        }

        // Public methods
        //  |          |
        // \|/        \|/
        //  V          V
        public override void Hide()
        {
            _plate.ActionButtonController.HidePart(this);
        }

        public void SetVisibility(bool visible)
        {
            // A request that matches the current active state is dropped.
            if (visible != gameObject.activeSelf)
                _hudElementVisibility.SetVisibility(visible);
        }

        public void Throw() // callback from button OnPress(pressed = true)
        {
            if (_hudElementVisibility.Status != HUDElementVisibility.VisibilityStatus.Visible)
                return;
            // The host is cast with as, so a host that is not a Unit is sent as null.
            Unit owner = _plate.Host as Unit;
            GameMessenger.Get<MessageUsableWeaponPressed>().Send(owner);
        }

        // UnitPlatePart method implementation
        //  |                               |
        // \|/                             \|/
        //  V                               V
        protected override void OnShow()
        {
            _plate.ActionButtonController.ShowPart(this);
        }
    }
}
