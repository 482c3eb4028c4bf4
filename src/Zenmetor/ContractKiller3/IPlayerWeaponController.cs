/*
 * Declares a weapon controller that is initialised with a player unit and later cleaned up.
 */
namespace Zenmetor.ContractKiller3
{
    public interface IPlayerWeaponController
    {
        void Init(PlayerUnit player);
        void Cleanup();
    }
}
