/*
 * Hides whichever weapon the player holds and reports ready to switch only after the hide callback
 * runs. OnEnter clears the completion flag, because the single reused instance may carry it over
 * from a previous visit, and then starts the hide.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateHideWeapon : PlayerState
    {
        private bool _hideComplete;


        //*===========================================================================*

        #region Public
        public PlayerStateHideWeapon()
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

            _hideComplete = false;

            StartHideSequence();
        }
        #endregion

        #region Private
        /// <summary>
        /// The consumable weapon takes priority over the regular one. When neither is held, no hide
        /// starts and the flag stays false.
        /// </summary>
        private void StartHideSequence()
        {
            if (GetPlayerController().ConsumableWeaponController.GetCurrentWeapon() != null)
            {
                GetPlayerController().ConsumableWeaponController.HideCurrent(onHideComplete);
            }
            else if (GetPlayerController().WeaponController.CurrentWeapon != null)
            {
                GetPlayerController().WeaponController.HideCurrent(onHideComplete);
            }
        }

        /// <summary>
        /// Called back by whichever weapon controller was asked to hide.
        /// </summary>
        private void onHideComplete()
        {
            _hideComplete = true;
        }
        #endregion
    }//end of PlayerStateHideWeapon
}//end of namespace Zenmetor.ContractKiller3
