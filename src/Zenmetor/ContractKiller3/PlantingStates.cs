/*
 * Planting progress states; Stop is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3
{
    public enum PlantingStates
    {
        Stop,
        Forward,
        Pause,
        Finish
    }
}
