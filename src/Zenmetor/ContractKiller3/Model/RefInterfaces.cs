/*
 * Small contracts for reference records: member-less marker interfaces, plus single-getter
 * interfaces for localization id, pack id, power, stars, tier and type.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public interface ICountableRef
    {
    }

    public interface IAlwaysAddableRef
    {
    }

    public interface IOverridableRef
    {
        void Refresh();
    }

    public interface ILocRef
    {
        string lid { get; }
    }

    public interface IPackRef
    {
        string pack_id { get; }
    }

    public interface IPowerRef
    {
        int power { get; }
    }

    public interface IStarsRef
    {
        float stars { get; }
    }

    public interface ITierRef
    {
        float tier { get; }
    }

    public interface ITypeRef
    {
        string type { get; }
    }

    /// <summary>
    /// Adds no members of its own; it requires both lid and power.
    /// </summary>
    public interface IUpgradableRef : ILocRef, IPowerRef
    {
    }

    public interface IBaseDamageRef
    {
    }

    public interface IDamageRef
    {
    }

    public interface IPlayerWeaponParamsRef
    {
    }

    public interface IShootSoundRef
    {
    }
}
