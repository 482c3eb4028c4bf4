/*
 * Owns the player's guns. It builds every equipped weapon once, parks them on the back mount, and
 * narrows them per room to the list that can be cycled. Init creates the weapons, subscribes to
 * room changes, weapon-behaviour events and low-ammo events, and then applies the first wave set's
 * allowed types. A switch sets CurrentWeapon and assigns it to the player's weapon behaviour. That
 * behaviour's change-moment event remounts the replaced gun on the back, and its changed event
 * reports completion and runs the caller's one-shot callback. Cleanup must follow Init, because it
 * unsubscribes through the player.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

using WeaponType = Zenmetor.ContractKiller3.Model.WeaponType;


namespace Zenmetor.ContractKiller3
{
    public class PlayerWeaponController : MonoBehaviour, Message.ISubscriber, 
		MessagePlayerChangedRoom.ISubscriber, IPlayerWeaponController
    {
		private const string RESERVE_WEAPON_HOLDER_NAME = "weaponBackPos";
		private const string ROCKET_LAUNCHER_ID = "LawRocketLauncher";

		PlayerUnit _player;
        /// <summary>
        /// The weapon to go back to when HideConsumableShootingWeapon runs.
        /// </summary>
        PlayerWeapon _previousWeapon;
        Transform _reserveWeaponMountTransform;
        /// <summary>
        /// One-shot callbacks, each cleared after it runs.
        /// </summary>
        Action _onReloadFinished;
        Action _onWeaponChangeFinished;
        /// <summary>
        /// Every weapon built in InitWeapons, including ones the current room does not allow;
        /// Weapons is the room-filtered subset.
        /// </summary>
        List<PlayerWeapon> _allEquippedWeapons;
		MessagePlayerAccuracyChanged _messageAccuracy;


		public List<PlayerWeapon> Weapons { get; private set; }


		public PlayerWeapon CurrentWeapon { get; private set; }



        /***************************/
        /* IPlayerWeaponController */
        /***************************/
		public void Init(PlayerUnit player)
		{
			_player = player;

            // Order matters: the weapons must exist before their low-ammo events are subscribed,
            // and the back mount must be found before InitWeapon parks them.
            InitWeapons(player);
			SubscribeToMessages();
			InitMountPoints();
            foreach (var weapon in _allEquippedWeapons)
                InitWeapon(weapon);

            // The first wave set's allowed types choose the starting CurrentWeapon before any room
            // change arrives.
            AssignAvailableWeapon(PrototypeGame.Mission.Ref.room_wave_sets[0].GetAvailableWeapons());
        }


        public void Cleanup()
		{
			UnsubscribeFromMessages();
            CurrentWeapon = null;
			_player = null;
			_previousWeapon = null;
			_reserveWeaponMountTransform = null;
			_onReloadFinished = null;
			_onWeaponChangeFinished = null;
		}


		public int GetCurrentWeaponAmmo()
		{
			return CurrentWeapon.ammo;
		}


		public bool CanReload()
		{
			// True while below capacity; for example, 12 of 30 rounds gives true and 30 of 30
			// gives false.
			return CurrentWeapon.ammo < CurrentWeapon.ammoCapacity;
		}


        public void Fire(bool pressed)
		{
			_player.shootingBehaviour.isShooting = pressed;
		}


        public void SwitchWeapon(Action onWeaponChangeFinished)
        {
            _previousWeapon = CurrentWeapon;
            CurrentWeapon = GetNextWeapon();
            _onWeaponChangeFinished = onWeaponChangeFinished;
            StartSwitchingToCurrentWeapon();
        }


        public void StartReloading(Action onReloadFinished)
		{
			_onReloadFinished = onReloadFinished;
			// OnReloadFinished removes this subscription when reloading ends, and AbortReloading
			// removes it too.
			_player.shootingBehaviour.reloadedEvent += OnReloadFinished;
			_player.shootingBehaviour.StartReloading();
		}


		public void AbortReloading()
		{
            UnsubscribeReloadEvent();
            _player.shootingBehaviour.AbortReloading();
		}


		public void HideCurrent(Action onHideFinished)
		{
			_onWeaponChangeFinished = onHideFinished;
			// Assigning null makes the weapon behaviour change to no weapon; onHideFinished then
			// runs from OnWeaponChangeFinished.
			_player.weaponBehaviour.weapon = null;
		}


		public void RestoreCurrent(Action onRestoreFinished)
		{
			_player.weaponBehaviour.weapon = CurrentWeapon;
			_onWeaponChangeFinished = onRestoreFinished;
		}

		
		public void OnPlayerChangedRoom(Room newRoom)
		{
			AssignAvailableWeapon(newRoom.GetAvailableWeapons());
		}


        void OnReloadFinished()
        {
            UnsubscribeReloadEvent();
            // Cleared after running, so a later reload event does not repeat it.
            if (_onReloadFinished != null)
            {
                _onReloadFinished();
                _onReloadFinished = null;
            }
        }


        void UnsubscribeReloadEvent()
        {
            _player.shootingBehaviour.reloadedEvent -= OnReloadFinished;
        }

		void OnLowAmmo()
		{
			GameMessenger.Get<MessageLowAmmo>().Send();
		}

        void OnWeaponChangeMoment(Destructible.IWeapon toWeapon, Destructible.IWeapon fromWeapon)
        {
            // With no replaced weapon there is nothing to remount; otherwise the replaced gun goes
            // back onto the back mount.
            if (fromWeapon != null)
            {
                Assertion.Check(!ReferenceEquals(toWeapon, fromWeapon), "Trying to change weapon to itself");
                MountReservedWeapon(fromWeapon);
            }

        }


        void OnWeaponChangeFinished(Destructible.IWeapon toWeapon, Destructible.IWeapon fromWeapon)
        {
            // Announces CurrentWeapon rather than toWeapon.
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Send(CurrentWeapon);
            if (_onWeaponChangeFinished != null)
            {
                _onWeaponChangeFinished();
                _onWeaponChangeFinished = null;
            }
        }


        PlayerWeapon GetNextWeapon()
        {
            // Cycles through Weapons: with 3 weapons, index 2 wraps to 0. A CurrentWeapon missing
            // from the list gives IndexOf -1, so index 0 is chosen.
            var nextIndex = (Weapons.IndexOf(CurrentWeapon) + 1) % Weapons.Count;
            return Weapons[nextIndex];
        }

        void Awake()
        {
            // Cached once, so Update does not look the message up every frame.
            _messageAccuracy = GameMessenger.Get<MessagePlayerAccuracyChanged>();

        }

        public void Update()
        {
            // Broadcasts the current weapon's dispersion every frame, which requires CurrentWeapon
            // to be set.
            _messageAccuracy.Send(CurrentWeapon.dispersion);
        }
        void InitWeapons(Unit player)
        {
            Weapons = new List<PlayerWeapon>();
            _allEquippedWeapons = new List<PlayerWeapon>();

            // In a trial mission, only the mission's trial weapon replaces the inventory's
            // equipped weapons.
            string tutorial_weaponId = null;
            string missionId = Env.play.rules.gameState.ActiveMissionID;
            if (!string.IsNullOrEmpty(missionId))
            {
                var mission = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.MissionRef>(missionId);
                if (mission.mission_type == MissionType.trial)
                {
                    tutorial_weaponId = mission.weapon_trial_item.Get_item_id();
                }
            }

            if(string.IsNullOrEmpty(tutorial_weaponId))
            {
                var equippedIds = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds();
                foreach (var weaponId in equippedIds)
                {
                    var weaponDescriptor = Env.player.GetWeapon(weaponId);
                    var playerWeapon = WeaponConfigurator.CreatePlayerWeaponInstance(weaponDescriptor, player);
                    _allEquippedWeapons.Add(playerWeapon);
                }
            }
            else
            {
                var descriptor = new PlayerWeaponDescriptor(tutorial_weaponId, new List<WeaponUpgradeRef>());
                var playerWeapon = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, player);
                _allEquippedWeapons.Add(playerWeapon);
            }

            //Add default rocket launcher
            if (_allEquippedWeapons.Find(w => w.type == WeaponType.LawRocketLauncher) == null)
            {
                // Built with no upgrades, the same way as the trial weapon.
                var descriptor = new PlayerWeaponDescriptor(ROCKET_LAUNCHER_ID, new List<WeaponUpgradeRef>());
                var playerWeapon = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, player);
                _allEquippedWeapons.Add(playerWeapon);
            }
        }


        void InitMountPoints()
        {
            _reserveWeaponMountTransform = Utils.FindChildTransform(_player.animationBehaviour.spineTransform,
				RESERVE_WEAPON_HOLDER_NAME);
        }


        void InitWeapon(PlayerWeapon weapon)
		{
			// The model starts inactive; AssignAvailableWeapon then shows the weapons the room
			// allows.
			weapon.Model.SetActive(false);
			MountReservedWeapon(weapon);
        }


        void AssignAvailableWeapon(WeaponType[] weaponTypes)
        {
            // Rebuilt for each room, starting empty.
            Weapons = new List<PlayerWeapon>();

            foreach (var weapon in _allEquippedWeapons)
			{
				// Every weapon except the rocket launcher is hidden first, and the room's allowed
				// types are shown again below, so the launcher always stays visible.
				if(weapon.type != WeaponType.LawRocketLauncher) 
				{
					weapon.Hide();
				}
				else
				{
					weapon.Show();
				}
            }

            foreach (var type in weaponTypes)
            {
                // Find returns the first match, so each type adds at most one weapon, and types
                // that are not equipped are skipped.
                var weapon = _allEquippedWeapons.Find(w => w.type == type);
                if (weapon != null)
                {
                    Weapons.Add(weapon);
                    weapon.Show();
                }
            }

            // The failure message lists the requested types and the lids of the equipped weapons.
            Assertion.Check(Weapons.Count>0,
                "Cannot find one of the required weapon types ({0}) in player equipped weapons ({1})",
				string.Join(", ", new List<WeaponType>(weaponTypes).
					ConvertAll(t => t.ToString()).ToArray()), 

				string.Join(", ", new List<PlayerWeapon>(_allEquippedWeapons).
					ConvertAll(w => w.lid).ToArray()));

			bool hasMorethanOneWeapon = Weapons.Count > 1;
			// The switch button is shown only when two or more weapons are available.
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Send(hasMorethanOneWeapon);

            // Keeps the current weapon when the new room still allows it. Otherwise the first
            // allowed weapon is equipped at once, without animation, and both change messages are
            // sent; for example, allowed [pistol, rifle] while holding a shotgun gives the pistol.
            if (Weapons.Contains(CurrentWeapon))
                return;

            CurrentWeapon = Weapons[0];
            _player.weaponBehaviour.weapon = CurrentWeapon;
            (_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
			GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Send(CurrentWeapon);
        }
        

        void StartSwitchingToCurrentWeapon()
        {
			// The weapon behaviour starts the change itself, with an animation in third person.
			_player.weaponBehaviour.weapon = CurrentWeapon;
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
        }


        void MountReservedWeapon(Destructible.IWeapon weapon)
        {
			var weaponMount = _reserveWeaponMountTransform;
			// Parents the weapon to the back mount, copies the mount's world position and
			// rotation, and resets its scale to one.
			weapon.transform.parent = weaponMount;
			weapon.transform.position = weaponMount.position;
			weapon.transform.rotation = weaponMount.rotation;
			weapon.transform.localScale = Vector3.one;
        }
		

		void SubscribeToMessages()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);

			var playerWeapon = _player.weaponBehaviour as PlayerWeaponBehaviour;
            playerWeapon.weaponChangedEvent += OnWeaponChangeFinished;
            playerWeapon.weaponChangeMomentEvent += OnWeaponChangeMoment;

			foreach(var weapon in _allEquippedWeapons)
			{
				weapon.ammoProvider.lowAmmoEvent += OnLowAmmo;
			}
		}


		void UnsubscribeFromMessages()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);

			var playerWeapon = _player.weaponBehaviour as PlayerWeaponBehaviour;
			if (playerWeapon != null)
			{
				playerWeapon.weaponChangedEvent -= OnWeaponChangeFinished;
                playerWeapon.weaponChangeMomentEvent -= OnWeaponChangeMoment;
			}

			foreach(var weapon in _allEquippedWeapons)
			{
				weapon.ammoProvider.lowAmmoEvent -= OnLowAmmo;
			}
		}


		public void InstantSwitchWeapon()
		{
			(_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
		}


		public void SwitchToConsumableShootingWeapon(WeaponType type)
		{
			// Searches all equipped weapons rather than the room's list, so the weapon is found
			// even when the room does not list its type.
			var weapon =  _allEquippedWeapons.Find(w => w.type == type);
			if (weapon != null)
			{
				_previousWeapon = CurrentWeapon;
				CurrentWeapon = weapon;
				// Assigns the weapon and completes the change at once, then clears the base-layer
				// action that the third-person assignment set, so the change animation does not
				// play.
				StartSwitchingToCurrentWeapon();
				(_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
				_player.animationBehaviour.BaseLayerAction = 0;
			}
			else
			{
				Assertion.Fail("You try switch to null weapon with type " + type);
			}
		}


		public void HideConsumableShootingWeapon()
		{
			// Returns to the weapon saved by SwitchToConsumableShootingWeapon or by the last
			// SwitchWeapon, again without the change animation.
			CurrentWeapon = _previousWeapon;
			StartSwitchingToCurrentWeapon();
			(_player.weaponBehaviour as PlayerWeaponBehaviour).InstantChangeWeapon();
			_player.animationBehaviour.BaseLayerAction = 0;
		}
	}
}
