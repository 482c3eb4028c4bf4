/*
 * Mission categories; story is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum MissionType
    {
        story,
        boss,
        trial,
        pvp,
        challenge,
        open
    }
}
