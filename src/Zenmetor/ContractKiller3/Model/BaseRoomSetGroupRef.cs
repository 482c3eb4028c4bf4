/*
 * Parses a comma-separated list of required upgrade ids when the reference is cached, then checks
 * that each one names a BaseUpgradeRef. CacheUpgrades must run before CheckUpgrades, because the
 * check walks the parsed array.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class BaseRoomSetGroupRef : EntityRef
    {
        public int level;
        public string upgrades_required;
        private string[] _upgradesRequired;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            CacheUpgrades();
            CheckUpgrades(reference);
        }

        /// <summary>
        /// Returns the cached array itself, so it is only filled after CacheReference has run.
        /// </summary>
        public IEnumerable<string> GetRequiredUpgrades()
        {
            return _upgradesRequired;
        }

        private void CacheUpgrades()
        {
            if (upgrades_required == null)
            {
                _upgradesRequired = new string[0];
                return;
            }
            try
            {      
                // Entries are not trimmed: "a, b" yields "a" and " b", and the lookup then uses "
                // b" with its space.
                _upgradesRequired = upgrades_required.Split(',');
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting upgrade (or list) from BaseRoomSetGroupRef[\"{0}\"].upgrades_required=\"{1}\"", id, upgrades_required);
            }
        }

        private void CheckUpgrades(IReference reference)
        {
            foreach (var requiredUID in _upgradesRequired)
            {
                var sRef = reference.Find<BaseUpgradeRef>(requiredUID);
                Assertion.Check(sRef != null, "Cannot find base upgrade {0} that listed in BaseRoomSetGroupRef {1}",requiredUID, id);
            }
        }
    }
}
