/*
 * Camera views; FirstPerson is value 0 and so the default, although PlayerViewController starts in
 * ThirdPerson.
 */
namespace Zenmetor.ContractKiller3
{
    public enum ViewType
    {
        FirstPerson,
        FirstPersonZooming,
        ThirdPerson
    }
}
