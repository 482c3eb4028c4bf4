/*
 * Runs a first-person weapon swap as a chain of callbacks. Entry starts the switch, the
 * change-started message hides the current weapon, and the hide callback reattaches and shows the
 * new weapon and announces the switch moment. The show callback then marks the state complete.
 * Bomb planting or a move to a node aborts the swap, and the switch moment is still announced if
 * it had not been.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections.Generic;
	using static Message;

	public class PlayerStateChangeWeapon1 : PlayerInterruptibleState, ISubscriber, MessageBombPlantingStarted.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber
	{	
	
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			
			_switchMomentOccured = false;
			_switchComplete = false;
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			
			// The base layer action is set to 2 for the swap and put back to 0 when the swap
			// completes or is aborted.
			GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = 2;
			GetPlayerController().SwitchWeaponInFirstPersonView();
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _switchComplete;
		}

		public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(OnDissapearCompleted);
		}
		
		private void OnDissapearCompleted()
		{
			// A hide callback that arrives after an abort returns here, so the weapon is not
			// reattached and the moment is not sent again.
			if (_switchComplete)
			{
				return;
			}
			
			PlayerWeaponBehaviour behaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
			
			behaviour.ReattachWeaponToFirstPerson();
			behaviour.firstPersonBehaviour.AppearWeapon(OnAppearCompleted);
			
			// Records the announcement, so an abort after this point does not send the moment a
			// second time.
			_switchMomentOccured = true;
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		}
		
		public void OnAppearCompleted()
		{
			GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = 0;
			_switchComplete = true;
		}

		public void OnBombPlantingStarted()
		{
            Interruption = true;
            
			// The swap is aborted before the bomb state is queued, and the bomb state is given
			// this weapon-change state as its base.
			AbortSwitchWeapons();
				
			GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStateChangeWeapon1));
			StateNeedToBeChangedTo(new [] { typeof(PlayerStatePlantingBomb) });
		}

		private void AbortSwitchWeapons()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).AbortWeaponChange();
			
			// If the hide never finished, the new weapon is attached now and the moment is sent,
			// so listeners still receive the switch moment.
			if (_switchMomentOccured == false)
			{
				(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToFirstPerson();
				GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
			}
			
			_switchComplete = true;
			GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = 0;
		}

        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // A move goes through the run transition straight into running.
            return new[] {typeof(PlayerStateTransitionToRun),typeof(PlayerStateRun)};
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
            AbortSwitchWeapons();
        }
        
		bool _switchComplete;
		bool _switchMomentOccured;
	}
}
