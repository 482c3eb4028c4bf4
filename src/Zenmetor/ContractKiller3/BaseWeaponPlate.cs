/*
 * Shows the icon for one weapon type. Init records the type and sets each assigned icon active
 * only when it matches, so at most one of the four stays on. A type outside the four turns them
 * all off.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary> 
    /// Provides generic logic for NGUI plates with weapon type icons
    /// </summary>
    public class BaseWeaponPlate : MonoBehaviour    
    {
        public GameObject    IconAssault;
        public GameObject    IconSniper;
        public GameObject    IconHeavy;
        public GameObject    IconEnergy;

        public Zenmetor.ContractKiller3.Model.WeaponType WeaponType { get; private set; }
        
        public virtual void Init(Zenmetor.ContractKiller3.Model.WeaponType type)
        {
            WeaponType = type;

            // Unassigned icon fields are skipped, so a plate may provide only some of the icons.
            if (IconAssault != null)
                IconAssault.SetActive(WeaponType == Zenmetor.ContractKiller3.Model.WeaponType.Assault);

            if (IconSniper != null)
                IconSniper.SetActive(WeaponType == Zenmetor.ContractKiller3.Model.WeaponType.Sniper);

            if (IconHeavy != null)
                IconHeavy.SetActive(WeaponType == Zenmetor.ContractKiller3.Model.WeaponType.Heavy);
                
            if (IconEnergy != null)
                IconEnergy.SetActive(WeaponType == Zenmetor.ContractKiller3.Model.WeaponType.Energy);
        }
    }
}
