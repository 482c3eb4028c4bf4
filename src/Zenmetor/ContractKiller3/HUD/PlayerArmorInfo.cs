/*
 * Shows the actor's armor durability instead of hit points, and deactivates itself while there is
 * no armor or its durability is zero or less.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.HUD
{
    public class PlayerArmorInfo : PlayerHealthInfo
    {
        //  Public methods
        //   ||          ||
        //  \||/        \||/
        //   \/          \/
        public override void UpdateValue()
        {
            Armor armor = (_actor.destructible as ArmoredDestructible).GetArmor() as Armor;
            if (armor != null && armor.GetDurability() > 0)
            {
                gameObject.SetActive(true);
                SetValue(armor.GetDurability(), armor.GetMaxDurability());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
