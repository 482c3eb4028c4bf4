/*
 * Keeps firing while the Fire input stays pressed, then returns to the base state chosen by
 * whichever state entered it. Non-burst weapons are stopped and restarted around overheating on
 * each update. Running out of ammo reloads through third person, or, from the scope, simply
 * returns to the scope. Moves and bomb planting stop firing and queue their own states.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using static Message;

    public class PlayerStateFire : PlayerState, ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageInput.ISubscriber, MessageLowAmmo.ISubscriber, MessagePlayerMoveToNode.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
	{
        public void SetBaseState(Type baseState)
        {
            // Must be set before entry. It decides where the state returns when Fire is released
            // and which reload path runs.
            _baseState = baseState;     
        }
    
        protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageLowAmmo>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

			// Entering with an empty weapon reloads at once instead of firing.
			if (GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
			{
				GetPlayerController().WeaponController.Fire(true);
			}
			else
			{
				OnLowAmmo();
			}
		}

		protected override void OnExit()
		{
            // Drops the subscriptions made in OnEnter before StopFire ends the shooting.
            GameMessenger.UnsubscribeFromAll(this);
			StopFire();
			base.OnExit();
		}
		
		protected override void OnDestroy()
		{
            GameMessenger.UnsubscribeFromAll(this);
			base.OnDestroy();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			// Polling the held state backs up the release message. Both paths request the same
			// base state, and only the first request is kept.
			if (InputMessageActive(MessageInput.Type.Fire) == false)
			{
				StopFire();
				SwitchToBaseState();
			}

			// Burst weapons are left to the weapon controller. For other weapons, shooting while
			// overheated stops fire, and being idle and cooled down starts it again.
			if (GetPlayerController().WeaponController.CurrentWeapon.fireType != Model.FireType.burst)
			{
				if (GetPlayerController().Protagonist.shootingBehaviour.isShooting
					&& GetPlayerController().WeaponController.CurrentWeapon.IsOverheated())
				{
					GetPlayerController().WeaponController.Fire(false);
				}
				else if (!GetPlayerController().Protagonist.shootingBehaviour.isShooting
						 && !GetPlayerController().WeaponController.CurrentWeapon.IsOverheated())
				{
					GetPlayerController().WeaponController.Fire(true);
				}
			}
		}

		public void OnPlayerMoveToNode(PlayerNode node)
		{
			GetPlayerController().WeaponController.Fire(false);
			GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
			// A move skips the base state and goes through the run transition.
			StateNeedToBeChangedTo(new [] {typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun), });
		}
	
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
            if(!pressed)
                ProcessUnpressed(inputType);			
		}

		public void OnBombPlantingStarted()
		{
			GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStateFire));
			StateNeedToBeChangedTo(new [] { typeof(PlayerStatePlantingBomb) });
		}
        
        public void OnLowAmmo()
        {
            // From the scope, firing stops and the state returns to the scope; any other base gets
            // a full third-person reload.
            if (_baseState == typeof(PlayerStateInScope))
            {
                ReloadInScope();
            }
            else
            {
                Reload();
            }
        }
    
        public void ProcessUnpressed(MessageInput.Type inputType)
        {
			switch (inputType)
			{
				case MessageInput.Type.Fire:
					StopFire();
					SwitchToBaseState();
					break;
			}
        }
    
        private void StopFire()
		{
			// Fire(false) is skipped for a weapon that has a capacity, no ammo and no overheat
			// time; for example, capacity 30, ammo 0 and overheat_time 0 returns early.
			if (GetPlayerController().WeaponController.CurrentWeapon.ammoCapacity > 0 
				&& GetPlayerController().WeaponController.GetCurrentWeaponAmmo() <= 0
				&& GetPlayerController().WeaponController.CurrentWeapon.overheat_time <= 0)
			{
				return;
			}

			GetPlayerController().WeaponController.Fire(false);
		}


        private void SwitchToBaseState()
        {
			StateNeedToBeChangedTo(new [] { _baseState });
		}
        
        private void Reload()
        {
			GetPlayerController().WeaponController.Fire (false);
			// After the third-person reload, the next fire request goes back to first person
			// through its transition.
			GetState<PlayerStateThirdPerson> ().SetNextFireQueue (new [] { typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson), });
			StateNeedToBeChangedTo (new [] {
				typeof(PlayerStateTransitionTo3),
				typeof(PlayerStateReload3),
				typeof(PlayerStateThirdPerson),
			});
		}

		private void ReloadInScope()
		{
			GetPlayerController().WeaponController.Fire(false);
			SwitchToBaseState();
		}
	
		Type _baseState;
    }
}
