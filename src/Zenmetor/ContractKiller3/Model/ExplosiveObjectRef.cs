/*
 * Data record for an explosive object, adding prefab, health, price, type, radius, level and a
 * localization id to WeaponRef.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class ExplosiveObjectRef : WeaponRef, ILevelRef, ILocRef
    {
        public string prefab_path;
        public int health;
        public int price;
        public string type;
        public float radius;
        
        public string lid { get; set; }
        public int level { get; set; }
    }
}
