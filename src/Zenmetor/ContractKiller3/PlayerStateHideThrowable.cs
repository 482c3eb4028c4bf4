/*
 * Puts away the held consumable weapon, then brings the regular weapon back, and keeps the state
 * machine here until the hide finishes. OnEnter starts the hide and passes onHideComplete as its
 * callback. That callback sets the flag IsStateReadyToSwitch reports, pins root motion to the
 * current node's position and facing, and reactivates the current weapon.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateHideThrowable : PlayerState
    {
        private bool _hideComplete;


        //*===========================================================================*

        #region Public
        public PlayerStateHideThrowable()
        {
        }
        #endregion

        #region PlayerState Overrides
        public override bool IsStateReadyToSwitch()
        {
            return _hideComplete;
        }
        #endregion

        #region Internal PlayerState Overrides
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            // The machine keeps one instance per state type, so the flag left over from an earlier
            // visit must be cleared here.
            _hideComplete = false;

            GetPlayerController().ConsumableWeaponController.HideCurrent(onHideComplete);
        }
        #endregion

        #region Private
        private void onHideComplete()
        {
            _hideComplete = true;

            var playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint( playerNode.transform.position, playerNode.NodeForwardRotation );

            GetPlayerController().WeaponController.CurrentWeapon.gameObject.SetActive( true );
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToWeapon();
        }
        #endregion
    }//end of PlayerStateHideThrowable
}//end of namespace Zenmetor.ContractKiller3
