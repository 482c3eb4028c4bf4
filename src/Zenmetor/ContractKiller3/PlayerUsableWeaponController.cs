/*
 * Drives the player's throwable items as a Unity component. Create attaches it and sets the
 * player. Awake subscribes to room changes and loads a hidden ballistic trajectory, and Start
 * builds the throwable sounds and one weapon component per throwable type. A room change stores
 * that room's units and shows one consumable icon per available type. StartUsing selects a weapon,
 * and while one is selected Update asks it each frame which units may be attacked and refreshes
 * their plates. Throw and HideCurrent hand off to that weapon and then return to default
 * targeting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class PlayerUsableWeaponController : MonoBehaviour, Message.ISubscriber,
    	MessagePlayerChangedRoom.ISubscriber
	{
		private const string TRAJECTORY_MOUNT_NAME = "TrajectoryMount";
		private const string TRAJECTORY_PREFAB_NAME = "BallisticTrajectoryOrientedLine";

		/// <summary>
		/// The consumables offered by the current room; a type's position in this list is the icon
		/// slot it is shown in.
		/// </summary>
		List<Model.CountableItem.Type> _availableUsableTypes = new List<Model.CountableItem.Type>();
		StickyGrenadeWeapon _sticky;
		KnifeWeapon _knife;
		LawRocketWeapon _lawRocket;

		List<Unit> _units;
		PlayerUnit _player;
		/// <summary>
		/// Null means default targeting: StartUsing sets it, and SwitchToDefaultTargeting clears
		/// it.
		/// </summary>
		ThrowableWeapon _currentThrowableWeapon;
		BallisticTrajectory _trajectory;
		Transform _trajectoryMountPointTransform;
        ThrowableWeaponSounds _throwableSounds;

		public static PlayerUsableWeaponController Create(GameObject holder, PlayerUnit player)
		{
			var controller = holder.AddComponent<PlayerUsableWeaponController>();
			// Set right after AddComponent because Start reads it later, in InitWeapons and for
			// the spine lookup.
			controller._player = player;
			return controller;
		}


		void Awake()
		{
			SubscribeToEvents();
			_trajectory = BallisticTrajectory.Load(TRAJECTORY_PREFAB_NAME);
			_trajectory.Hide();
		}


		void Start()
		{
            _throwableSounds = new ThrowableWeaponSounds();
            _throwableSounds.Init();
			InitWeapons(_player);

			// UpdateTrajectory uses this spine child as the trajectory's starting point.
			_trajectoryMountPointTransform = _player.animationBehaviour.spineTransform.FindChild(TRAJECTORY_MOUNT_NAME);
		}


		void OnDestroy()
		{
			UnsubscribeFromEvents();
			_trajectoryMountPointTransform = null;
			_trajectory = null;
            if (_throwableSounds != null)
            {
                _throwableSounds.Release();
                _throwableSounds = null;
            }
		}


		public void Update()
		{
			// Until the first room change there are no units, so neither plates nor the trajectory
			// are updated.
			if (_units == null)
				return;
			
			UpdateUnitPlates();
			UpdateTrajectory();
		}


		public void SwitchToDefaultTargeting()
		{
			_currentThrowableWeapon = null;
			// Turns off the knife plate part on every unit of the current room.
			if (_units != null)
				_units.ForEach(u => GameMessenger.
	                Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Knife, false, u));
            if (_trajectory != null)
                _trajectory.Hide();
		}


		private void InitWeapons(Unit player)
		{
			var weapon = new GameObject("usableWeapons");
			_sticky = weapon.AddComponent<StickyGrenadeWeapon>();

			_sticky.Init(Env.play.reference.Get<StickyGrenadeWeaponRef>(
                CountableItem.id(CountableItem.Type.sticky_grenade)) as GrenadeWeaponRef, player, _throwableSounds);

			_knife = weapon.AddComponent<KnifeWeapon>();
			_knife.Init(Env.play.reference.Get<KnifeWeaponRef>(
                CountableItem.id(CountableItem.Type.knife)), player, _throwableSounds);

			_lawRocket = weapon.AddComponent<LawRocketWeapon>();
			_lawRocket.Init(Env.play.reference.Get<LawRocketWeaponRef>(
                CountableItem.id(CountableItem.Type.law_rocket)), player, _throwableSounds);
			
			HideAllConsumablesIcon();
		}

		private void HideAllConsumablesIcon()
		{
			// Sends hide for icon slots 0 and 1; OnPlayerChangedRoom then shows the slots the new
			// room fills.
			for(int i=0; i < 2; i++)
			{
				GameMessenger.Get<MessageConsumableIconHide>().Send(i);
			}
		}

		public ThrowableWeapon GetPlayerWeapon(CountableItem.Type inputType)
		{
			switch(inputType)
			{
			case CountableItem.Type.sticky_grenade:
				return _sticky;
			case CountableItem.Type.knife:
				return _knife;
			case CountableItem.Type.law_rocket:
				return _lawRocket;
			default:
				// Any other type fails the assertion and yields null.
				Assertion.Fail("Type {0} isn't supported!", inputType);
				return null;
			}
		}

		public ThrowableWeapon GetCurrentWeapon()
		{
			return _currentThrowableWeapon;
		}

		private void UpdateUnitPlates()
		{
			if (_currentThrowableWeapon == null)
				return;
			foreach(var unit in _units)
			{
				var isAllowed = _currentThrowableWeapon.CanBeAttacked(unit);
				_currentThrowableWeapon.SendMessageUnitPlatePart(isAllowed, unit);
			}
		}

		private void UpdateTrajectory()
		{
			if (!_trajectory.IsActive())
				return;

			// The line starts at the mount point and follows the camera's forward direction scaled
			// by 20.
			_trajectory.UpdateTrajectory(_trajectoryMountPointTransform.position, Camera.main.transform.forward*20);
		}

		private void SubscribeToEvents()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}


		private void UnsubscribeFromEvents()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		/************/
		/* Messages */
		/************/
		public void OnPlayerChangedRoom(Room newRoom)
		{
			// Runs before _units is replaced, so the knife plate parts are turned off on the old
			// room's units.
			SwitchToDefaultTargeting();
			_units = newRoom.UnitController.Units;
			HideAllConsumablesIcon();
			_availableUsableTypes = newRoom.GetAvailableConsumables().ToList();

			for(int i = 0; i < _availableUsableTypes.Count; i++)
			{
				// Slot i gets the i-th available type; for example, [knife, law_rocket] fills
				// slots 0 and 1.
				GameMessenger.Get<MessageConsumableIconShow>().Send(i, _availableUsableTypes[i]);
			}
		}

		public void StartUsing(CountableItem.Type inputType, Action onPrepareComplete)
		{
			// True only when no throwable was selected, so a switch straight from one throwable to
			// another passes false to Prepare.
			var firstUsage = _currentThrowableWeapon == null;
			_currentThrowableWeapon = GetPlayerWeapon(inputType);
			_currentThrowableWeapon.Prepare(onPrepareComplete, firstUsage);
            
            if (_currentThrowableWeapon is GrenadeWeapon)
            {
                _trajectory.Hide();
            }
            else
            {
                _trajectory.Hide();
            }
		}

		public float GetCurrentWeaponRange()
		{
			// Valid only while a weapon is selected; with none, this dereferences null.
			return _currentThrowableWeapon.Range;
		}

		public void HideCurrent(Action onComplete)
		{
			_currentThrowableWeapon.Hide(onComplete);
			SwitchToDefaultTargeting();
		}

		public void Throw(Vector3 direction, Unit target, Action onComplete)
		{
			_currentThrowableWeapon.Throw(direction, target, onComplete);
			// The item is consumed as soon as Throw is called, and the selection is cleared in the
			// same call.
			GameplayController.ConsumeItem(_currentThrowableWeapon.Id);
			SwitchToDefaultTargeting();
		}
	}
}
