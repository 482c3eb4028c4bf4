/*
 * Declares a lookup that turns a tutorial text id into localized text.
 */
namespace Zenmetor.ContractKiller3
{
    public interface ITutorialLocalizer
    {
        string Localize(string id);
    }
}
