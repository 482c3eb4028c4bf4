/*
 * Serializable holder of a single weapon upgrade id. It is built either empty through the
 * parameterless constructor or with its id set through Create.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class WeaponUpgradeData
    {
        public string Id;
        public WeaponUpgradeData() {}

        public static WeaponUpgradeData Create(string id)
        {
            return new WeaponUpgradeData() { Id = id };
        }
    }
}
