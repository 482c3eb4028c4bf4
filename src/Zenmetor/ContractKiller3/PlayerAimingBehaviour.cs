/*
 * Player aiming state: the player counts as aimed whenever a weapon is held, and the base class is
 * told only when that state flips.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class PlayerAimingBehaviour : CharacterAimingBehaviour
	{
		private IWeapon _weapon;

		public override bool isAimed
		{
			get { return _weapon != null; }
		}

		protected override void WeaponChanged(IWeapon newWeapon, IWeapon oldWeapon)
		{
			bool wasAimed = isAimed;
			_weapon = newWeapon;
			if (wasAimed != isAimed)
			{
				AimingStateChanged(isAimed);
			}
		}

		public override void Cleanup()
		{
			_weapon = null;
			base.Cleanup();
		}
	}
}
