/*
 * Holds one shared, writable field-of-view value that starts at 60.
 */
namespace Zenmetor.ContractKiller3
{
    public static class CameraFOV
    {
        public static float Value = 60f;
    }
}
