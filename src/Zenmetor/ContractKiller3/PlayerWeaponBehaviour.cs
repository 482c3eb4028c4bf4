/*
 * Extends the character weapon behaviour for the player by changing weapons either through an
 * animation or at once, and by tracking whether the weapon is shown in first or third person. In
 * third person, assigning weapon starts the change action on the base animation layer and watches
 * an animator parameter. When that watch fires, ChangeWeapon raises the change-moment event and
 * broadcasts a switch-moment message. When the base layer later leaves the change-start tag, the
 * changed event follows. In first person, the switch-moment message moves the old weapon to the
 * Invisible layer and raises both events. _oldWeapon holds the replaced weapon between these
 * steps.
 */
using System;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class PlayerWeaponBehaviour : CharacterWeaponBehaviour, Message.ISubscriber,
    	MessagePlayerWeaponSwitchMomentOccured.ISubscriber
	{
		/// <summary>
		/// The base-layer action value that plays the weapon-change animation; it is reset to 0
		/// once the change starts or is aborted.
		/// </summary>
		const int CHANGE_WEAPON_ACTION_ID = 2;
        static int CHANGE_WEAPON_START_TAG_ID = Animator.StringToHash("change_weapon_start");
        static int CHANGE_WEAPON_PARAM_ID = Animator.StringToHash("weaponChanged");

		AnimationBehaviour _animationBehaviour;
		IWeapon _oldWeapon;

		/// <summary>
		/// Set when the base layer enters the change-start tag; the next transition end on another
		/// tag then counts as the end of the change.
		/// </summary>
		bool _startSwitching;


		public FirstPersonBehaviour firstPersonBehaviour { get; private set; }

		public override event Action<IWeapon, IWeapon> weaponChangedEvent;
		public event Action<IWeapon, IWeapon> weaponChangeMomentEvent;

		public WeaponViewState ViewState { get; private set; }


		public override void Cleanup()
		{
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Unsubscribe(this);
			firstPersonBehaviour.Cleanup();
			base.Cleanup();
		}


		public override void Init(Actor.Actor actor)
		{
			if (!isInitialized)
			{
				// Starts in third person; ReattachWeaponToFirstPerson is what switches it.
				ViewState = WeaponViewState.ThirdPerson;

				base.Init(actor);

				Assertion.Check(actor is ICharacterAnimation &&
					(actor as ICharacterAnimation).animationBehaviour != null);
				var animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;

				// Third-person weapons are placed under this hand mount by
				// ReattachWeaponToThirdPerson.
				_rightHandMount = Utils.FindChildTransform(animationBehaviour.rightHandTransform, "weaponHandPos");

				firstPersonBehaviour = new FirstPersonBehaviour();
				firstPersonBehaviour.Init();

				Assertion.Check(actor is ICharacterAnimation &&
					(actor as ICharacterAnimation).animationBehaviour != null);

				_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;

				GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Subscribe(this);

				AddToUpdateQue();
			}
		}

        public void OnShotOccured()
        {
            if(ViewState == WeaponViewState.FirstPerson)
                firstPersonBehaviour.PlayShootAnim();
        }

        public override IWeapon weapon
        {
            get
            {
                return base.weapon;
            }
            set
            {
                // Unsubscribes the weapon recorded as old, then records the weapon being replaced
                // before base.weapon takes the new value.
                if (_oldWeapon != null)
                {
                    (_oldWeapon as PlayerWeapon).ShotOccured -= this.OnShotOccured;
                }
                _oldWeapon = weapon;
                base.weapon = value;
                // A null assignment, as the controller's HideCurrent makes, skips the shot hookup
                // and the accuracy message but still starts the change animation in third person.
                if(weapon != null)
                {
                    (weapon as PlayerWeapon).ShotOccured += this.OnShotOccured;
                    GameMessenger.Get<MessageAccuracyDataSetChanged>().Send((weapon as PlayerWeapon).Accuracy);
                }

                if (ViewState == WeaponViewState.ThirdPerson)
                {
                    _animationBehaviour.baseLayerTransitionTagEventStart += CheckLayerTransitionTagStart;
                    _animationBehaviour.baseLayerTransitionTagEventEnd += CheckLayerTransitionTagEnd;
                    _animationBehaviour.BaseLayerAction = CHANGE_WEAPON_ACTION_ID;
                    _startSwitching = false;
                    // The watch on the weaponChanged parameter calls ChangeWeapon through
                    // OnChangeMomentOccured.
                    _animationBehaviour.AddParameterWatch(CHANGE_WEAPON_PARAM_ID, OnChangeMomentOccured);
                }
            }
        }


		public void OnPlayerWeaponSwitchMomentOccured()
		{
			if ( ViewState == WeaponViewState.FirstPerson )
			{
				// Relies on _oldWeapon being set; it hides the replaced weapon, raises both events
				// and then forgets it.
				Utils.SetObjectLayer((_oldWeapon as PlayerWeapon).gameObject,
                    LayerMask.NameToLayer("Invisible"));

				if ( weaponChangeMomentEvent != null )
                    weaponChangeMomentEvent(weapon, _oldWeapon);
                if (weaponChangedEvent != null)
                    weaponChangedEvent(weapon, _oldWeapon);
				_oldWeapon = null;
			}
		}


		public void ReattachWeaponToThirdPerson()
		{
			if (weapon != null)
            {
                // Does nothing when no weapon is held, and ViewState then stays as it was.
                Utils.PlaceUnder((weapon as PlayerWeapon).gameObject, _rightHandMount);
                Utils.SetObjectLayer((weapon as PlayerWeapon).gameObject, LayerMask.NameToLayer("Ally"));
                ViewState = WeaponViewState.ThirdPerson;
            }
		}


		public void ReattachWeaponToFirstPerson()
		{
			// Unlike the third-person variant, this requires a held weapon.
			var playerWeapon = weapon as PlayerWeapon;
            Utils.PlaceUnder(playerWeapon.gameObject, firstPersonBehaviour.WeaponAttachment);
            Utils.SetObjectLayer(playerWeapon.gameObject, LayerMask.NameToLayer("Ally"));
			playerWeapon.Show();
			ViewState = WeaponViewState.FirstPerson;
		}


		protected override void ChangeWeapon()
		{
			base.ChangeWeapon();

            if ( weaponChangeMomentEvent != null )
                weaponChangeMomentEvent( weapon, _oldWeapon );

			// Subscribers react to this broadcast, and in first person that includes this object.
			GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
		}
		
		
		public void InstantChangeWeapon()
		{
			// Skips the animation: it mounts the weapons at once and raises both events in a
			// single call.
			MountWeaponsAfterChange();

			if (weaponChangeMomentEvent != null)
				weaponChangeMomentEvent(weapon, _oldWeapon);
			if (weaponChangedEvent != null)
                weaponChangedEvent(weapon, _oldWeapon);		
		}


		public void ChangeToConsumable()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(null);
		}


		public void ChangeToWeapon()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(weapon as PlayerWeapon);
		}


		public override void Update()
		{
			base.Update();
			firstPersonBehaviour.Update();
		}


		private void CheckLayerTransitionTagStart(int tagID)
		{
			// Entering the change-start tag clears the change action, so the change animation is
			// not triggered again.
			if(tagID == CHANGE_WEAPON_START_TAG_ID)
			{
				_startSwitching = true;
				if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
				{
                    _animationBehaviour.BaseLayerAction = 0;
				}
			}
		}


		private void CheckLayerTransitionTagEnd(int tagID)
		{
            // For example, the start tag is seen and a transition then ends on another tag: the
            // changed event is raised once and this handler removes itself.
            if (tagID != CHANGE_WEAPON_START_TAG_ID && _startSwitching)
            {
                _startSwitching = false;
                _animationBehaviour.baseLayerTransitionTagEventEnd -= CheckLayerTransitionTagEnd;
                if (_animationBehaviour.BaseLayerAction == CHANGE_WEAPON_ACTION_ID)
                {
                    _animationBehaviour.BaseLayerAction = 0;
                }
                if (weaponChangedEvent != null)
                    weaponChangedEvent(weapon, _oldWeapon);
            }
		}


		private void OnChangeMomentOccured()
		{
			ChangeWeapon ();
		}


		public void AbortWeaponChange ()
		{
			// Stopping the watch keeps ChangeWeapon from running for a change that was abandoned.
			_animationBehaviour.StopParameterWatch (CHANGE_WEAPON_PARAM_ID);
			_animationBehaviour.BaseLayerAction = 0;

		}


		public enum WeaponViewState
		{
			FirstPerson,
			ThirdPerson
		}
	}
}
