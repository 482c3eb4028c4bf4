/*
 * Choice among three external more-games services; the first one listed is the default.
 */
namespace Zenmetor.ContractKiller3
{
    public enum MoreGamesService
    {
        PlayHaven,
        AdColony,
        ChartBoost
    }
}
