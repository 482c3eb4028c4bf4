/*
 * Counts ammo against a fixed capacity with no link to the inventory. It starts full, Reload
 * refills it to capacity, and DecreaseAmmo raises lowAmmoEvent after a decrease that leaves none.
 * AIWeapon.Init creates one of these for each weapon.
 */
namespace Zenmetor.ContractKiller3
{
    public class AmmoDurableProvider : IAmmoProvider
    {
        public event System.Action lowAmmoEvent;
        
        private int _ammoCurrent;
        private int _ammoCapacity;
        
        private bool _infinityBullets;
        
        public AmmoDurableProvider(int ammoCapacity, bool infinityBullets)
        {
            _ammoCapacity = ammoCapacity;
            _ammoCurrent = _ammoCapacity;
            
            _infinityBullets = infinityBullets;
        }
        
        public int ammoCurrent
        {
            get { return _ammoCurrent; }
        }

        public int ammoCapacity
        {
            get { return _ammoCapacity; }
        }

        public void DecreaseAmmo(int count)
        {
            // Infinite ammo leaves the count unchanged and never raises the event.
            if(!_infinityBullets)
            {
                // A decrease past zero goes negative; for example, 2 left minus 3 gives -1, and
                // AnyAmmoLeft then returns false.
                _ammoCurrent -= count;
                CheckAmmo();
            }
        }

        public void Reload()
        {
            _ammoCurrent = _ammoCapacity;
        }

        public bool AnyAmmoLeft()
        {
            return _infinityBullets || _ammoCurrent > 0;
        }

        private void CheckAmmo()
        {
            if (!AnyAmmoLeft() && lowAmmoEvent != null)
            {
                lowAmmoEvent();
            }
        }
    }   
}
