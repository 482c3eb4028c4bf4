/*
 * Starting game state entry whose list fields are comma-separated strings: weapons, weapon
 * upgrades, completed missions, and consumables written as name=count pairs. CacheReference splits
 * each string into a private array or dictionary, and the Get methods return only those cached
 * forms, so they can't be used before CacheReference has run. Each Cache step first stores an
 * empty result, so a null source string yields an empty list, and parse errors are reported
 * through Assertion.Fail.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class GameStateRef : EntityRef
    {
        public int      sc;
        public int      hc;
        public int      tc;
        public int      xp;
        public int      pvp_energy;
        public int      supply_count;
        public string   base_unit_set;
        public string   weapons;
        public string   weapon_upgrades;
        public string   consumables;
        public string   completed_missions;
        public string   tutorial_step;

        /// <summary>
        /// Parsed forms of the string fields, filled only by CacheReference.
        /// </summary>
        private string[]                        _weapons;
        private string[]                        _weaponUpgrades;
        private Dictionary<string, int>         _consumables;
        private string[]                        _completedMissions;

        public IEnumerable<string> GetWeapons()
        {
            return _weapons;
        }

        public IEnumerable<string> GetWeaponUpgrades()
        {
            return _weaponUpgrades;
        }

        public IEnumerable<string> GetConsumables()
        {
            return _consumables.Keys;
        }

        public IEnumerable<string> GetCompletedMissions()
        {
            return _completedMissions;
        }

        /// <summary>
        /// When the name is missing, TryGetValue leaves count at 0, so the result is 0 if
        /// Assertion.Fail returns.
        /// </summary>
        public int GetConsumableCount( string consumable )
        {
            int count = 0;
            if (!_consumables.TryGetValue(consumable, out count))
            {
                Assertion.Fail("Cannot find consumable \"{0}\" in GameStateRef[\"{1}\"].consumables=\"{2}\"", consumable, id, consumables);
            }

            return count;
        }

        /// <summary>
        /// The four Cache steps are independent; a failure in one does not stop the next.
        /// </summary>
        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);

            CacheWeapons();
            CacheWeaponUpgrades();
            CacheConsumables();
            CacheCompletedMissions();
        }

        /// <summary>
        /// Split drops empty entries but does not trim, so "a,,b," gives [a, b] while "a, b" keeps
        /// " b".
        /// </summary>
        private void CacheWeapons()
        {
            _weapons = new string[0];
            try
            {
                if (weapons != null)
                {
                    _weapons = weapons.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting list of weapons from GameStateRef[\"{0}\"].weapons=\"{1}\"", id, weapons);
            }
        }

        private void CacheWeaponUpgrades()
        {
            _weaponUpgrades = new string[0];
            try
            {
                if (weapon_upgrades != null)
                {
                    _weaponUpgrades = weapon_upgrades.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting list of weapon upgrades from GameStateRef[\"{0}\"].weapon_upgrades=\"{1}\"", id, weapon_upgrades);
            }
        }

        /// <summary>
        /// Entries are added one by one, so if one entry fails, those before it stay in the
        /// dictionary.
        /// </summary>
        private void CacheConsumables()
        {
            _consumables = new Dictionary<string, int>();
            try
            {
                if (consumables != null)
                {
                    string[] consumablesArray = consumables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in consumablesArray)
                    {
                        // For "x=3,y=12" this yields {x: 3, y: 12}; a missing '=' indexes past the
                        // pair, a non-number fails int.Parse and a repeated name fails Add, all
                        // landing in the catch.
                        string[] consumablePair = item.Split('=');
                        _consumables.Add(consumablePair[0], int.Parse(consumablePair[1]));
                    }
                }
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting list of consumables from GameStateRef[\"{0}\"].consumables=\"{1}\"", id, consumables);
            }
        }

        private void CacheCompletedMissions()
        {
            _completedMissions = new string[0];
            try
            {
                if (completed_missions != null)
                {
                    _completedMissions = completed_missions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
                Assertion.Fail("Error getting list of completed missions from GameStateRef[\"{0}\"].completed_missions=\"{1}\"", id, completed_missions);
            }
        }
    }
}
