/*
 * Member-less marker interfaces grouped as player state properties.
 */
namespace Zenmetor.ContractKiller3
{
    public static class PlayerStateProperty
    {
        public interface IMoving
        {
        }

        public interface IAbleToSwitchWeapon
        {
        }
    }
}
