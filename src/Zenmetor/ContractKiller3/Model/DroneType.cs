/*
 * Drone kinds; none is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum DroneType
    {
        none,
        minigun,
        rocket
    }
}
