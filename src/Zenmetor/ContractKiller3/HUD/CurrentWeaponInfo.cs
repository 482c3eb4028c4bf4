/*
 * HUD element that shows the player's current weapon icon and its ammo. On a weapon change it
 * hides the previous icon, moves the new weapon's HudIcon under this transform and pushes the ammo
 * count at once. After that, ammo messages keep the indicator up to date.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class CurrentWeaponInfo : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber, MessageAmmoChanged.ISubscriber
	{
		public AmmoIndicator AmmoIndicator;

		private GameObject _icon;

		private void Start()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageAmmoChanged>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
		{
			HideCurrentIcon();
			// A null weapon leaves no icon and leaves the ammo text unchanged.
			if (weapon == null)
			{
				return;
			}
			ShowIconFrom(weapon);
			// Reuses the ammo handler so the count is right immediately rather than on the next
			// ammo message.
			OnAmmoChanged(weapon, weapon.ammo, weapon.ammoCapacity);
		}

		public void OnAmmoChanged(IAmmoWeapon weapon, int ammo, int ammoCapacity)
		{
			// Ammo changes from weapons that are not PlayerWeapon are ignored.
			if (weapon is PlayerWeapon)
			{
				AmmoIndicator.UpdateValue(ammo, ammoCapacity);
			}
		}

		private void HideCurrentIcon()
		{
			if (_icon != null)
			{
				_icon.SetActive(false);
			}
			_icon = null;
		}

		private void ShowIconFrom(PlayerWeapon weapon)
		{
			// The icon object belongs to the weapon; it is only activated and reparented here, and
			// HideCurrentIcon deactivates it.
			_icon = weapon.HudIcon;
			_icon.SetActive(true);
			Utils.PlaceUnderAndApplyLayer(_icon, transform);
		}
	}
}
