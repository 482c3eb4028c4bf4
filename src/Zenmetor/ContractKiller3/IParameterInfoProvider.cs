/*
 * Supplies display names, types and numeric values for parameters identified by string id, and
 * whether each has a value.
 */
namespace Zenmetor.ContractKiller3
{
    public interface IParameterInfoProvider
    {
        string GetLocalizedName(string parameterId);
        string GetTitleLocalizedName(string parameterId);
        string GetParameterType(string parameterId);
        float GetValue(string parameterId);
        bool HasValue(string parameterId);
        bool IsInfinityParameter(string parameterId);
    }
}
