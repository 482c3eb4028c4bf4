/*
 * Extends parameter info with what an upgradable item offers the upgrade screens: its id and
 * reference, tiers, category, localized labels, icon setup, and Buy, which receives a finish
 * callback for when the purchase completes.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public interface IUpgradableParameterInfoProvider : IParameterInfoProvider
    {
        string Id { get; }
        IUpgradableRef Ref { get; }
        float Tier { get; }
        int UpgradeTier { get; }
        BottomBoard.Category BottomBoardCategory { get; }
        string GetLocalizedName();
        string GetCategoryName();
        string GetPowerName();
        string GetTierName();
        string GetUpgradeScreenName();
        string GetUpgradeScreenTitle();
        string GetUpgradeIconPath();
        string GetUpgradeParameterShortName(string parameterId);
        void SetupUpgradeIcon(UpgradesIcon icon);
        void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure);
    }
}
