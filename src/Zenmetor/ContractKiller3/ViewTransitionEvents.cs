/*
 * Animation events sent during view transitions between first and third person.
 */
namespace Zenmetor.ContractKiller3
{
    public enum ViewTransitionEvents
    {
        FirstToThirdPlayerHide,
        FirstToThirdPlayerHideInCover,
        FirstToThirdPlayerShoots,
        ThirdToFirstPlayerUnhideInCover
    }
}
