/*
 * The first-person aiming state. On entry it idles the weapon, enables bomb activation and reloads
 * if the weapon is empty. It then turns pressed inputs into state queues for throwing, crouching,
 * firing, reloading, scoping, the rocket scope and weapon switching. Single-fire weapons also fire
 * again while Fire is held. Moves and bomb planting arrive as messages and queue their own
 * transitions.
 */
namespace Zenmetor.ContractKiller3
{
    using static Message;
	using Zenmetor.ContractKiller3.Model;

	public class PlayerStateFirstPerson : PlayerState, ISubscriber, MessageBombPlantingStarted.ISubscriber, MessageInput.ISubscriber, MessagePlayerMoveToNode.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
	{
		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.IdleWeapon();

			GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

            // Sent as (true, true) here. The exits send (false, true) for reload, throws and
            // crouch, and (false, false) for the scopes and moves.
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);

			// Runs after subscribing, so an empty weapon queues the reload as soon as the state is
			// entered.
			ReloadIfNeeded();
		}

		protected override void OnExit()
		{
            GameMessenger.UnsubscribeFromAll(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			OnExit();
			base.OnDestroy();
		}

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Holding Fire repeats the request only for single-fire weapons; other fire types
            // start only from the press event.
            if (InputMessageActive(MessageInput.Type.Fire) && GetPlayerController().WeaponController.CurrentWeapon.fireType == FireType.single)
            {
                Fire();
            }
        }

		private void ReloadIfNeeded()
		{
			if (GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft() == false)
			{
				Reload();
			}
		}

        public void OnPlayerMoveToNode(PlayerNode node)
		{
			MoveToNode(node);
		}

		public void OnBombPlantingStarted()
		{
			GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStateFirstPerson));
			StateNeedToBeChangedTo(new [] { typeof(PlayerStatePlantingBomb) });
		}
		
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
            if(pressed)
                ProcessPressed(inputType);
		}
        
        public void ProcessPressed(MessageInput.Type inputType)
        {
            // The initial sc value is never read, because each throw case assigns its own type
            // before calling CanThrow.
            CountableItem.Type generalThrowType = CountableItem.Type.sc;
            switch (inputType)
            {
                case MessageInput.Type.UseFragGrenade:
                    generalThrowType = CountableItem.Type.frag_grenade;
                    if (GetPlayerController().CanThrow(generalThrowType))
                    {
                        PrepareToThrow(generalThrowType);
                    }
                    break;
                    
                case MessageInput.Type.UseEMPGrenade:
                    generalThrowType = CountableItem.Type.emp_grenade;
                    if (GetPlayerController().CanThrow(generalThrowType))
                    {
                        PrepareToThrow(generalThrowType);
                    }
                    break;
                    
                case MessageInput.Type.UseStickyGrenade:
                    generalThrowType = CountableItem.Type.sticky_grenade;
                    if (GetPlayerController().CanThrow(generalThrowType))
                    {
                        PrepareToThrow(generalThrowType);
                    }
                    break;
                    
                case MessageInput.Type.UseThrowingKnife:
                    generalThrowType = CountableItem.Type.knife;
                    if (GetPlayerController().CanThrow(generalThrowType))
                    {
                        PrepareToThrow(generalThrowType);
                    }
                    break;
				// The rocket is checked as a countable item but opens the rocket scope instead of
				// a throw.
				case MessageInput.Type.UseLawRocket:
					if (GetPlayerController().CanThrow(CountableItem.Type.law_rocket))
					{
						SwitchToLawRocketScope();
					}
					break;
                case MessageInput.Type.Crouch:
                    SwitchToThirdPerson();
                    break;
                    
                case MessageInput.Type.Fire:
                    Fire();
                    break;
                    
                case MessageInput.Type.Reload:
                    // Reloads only when the controller allows it; an empty weapon is already
                    // handled on entry.
                    if (GetPlayerController().CanReload())
                    {
                        Reload();
                    }
                    break;
                        
                case MessageInput.Type.ZoomingSwitch:
                    SwitchToScope();
                    break;
                    
                case MessageInput.Type.SwitchWeapon:
                    // Swaps the weapon and then comes back to first person.
                    StateNeedToBeChangedTo(new [] {typeof(PlayerStateChangeWeapon1),typeof(PlayerStateFirstPerson)});
                    break;
            }
        }

        

		private void SwitchToThirdPerson()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStateThirdPerson) });
		}
		
		private void PrepareToThrow(CountableItem.Type type)
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			// The throwable type is set on the target state before the request is queued.
			GetState<PlayerStatePrepareToThrow>().SetThrowableType(type);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStatePrepareToThrow) });
		}

		private void SwitchToScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionToS), typeof(PlayerStateInScope) });
		}

		private void SwitchToLawRocketScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new [] { typeof(PlayerStateInLawRocketScope)});
		}

		private void Fire()
		{
			// A press is ignored while the weapon is not ready; for single-fire weapons, OnUpdate
			// retries for as long as Fire is held.
			if(!GetPlayerController().Protagonist.shootingBehaviour.isReadyToShot)
				return;
        
			// The fire state needs this base so it can return here when Fire is released.
			GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
			StateNeedToBeChangedTo(new [] {typeof(PlayerStateFire)});
		}


		private void Reload()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			// After the third-person reload, the next fire request goes back through the
			// first-person transition.
			GetState<PlayerStateThirdPerson>().SetNextFireQueue(new [] { typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson)});
			StateNeedToBeChangedTo(new [] {
				typeof(PlayerStateTransitionTo3),
				typeof(PlayerStateReload3),
				typeof(PlayerStateThirdPerson),
			});
		}
		
		private void MoveToNode(PlayerNode node)
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
			// A move goes through the run transition straight into running.
			StateNeedToBeChangedTo(new [] { typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun) });
		}
	}
}
