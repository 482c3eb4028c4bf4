/*
 * Reference entry describing a bot by name, experience, VP, room and unit set ids, and weapon and
 * upgrade id lists.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class BotRef : EntityRef
    {
        public string name;
        public int exp;
        public int VP;
        public string room_set_id;
        public string unit_set_id;
        /// <summary>
        /// tcSupply and AP are constants, so every bot reports zero for both.
        /// </summary>
        public const int tcSupply = 0;
        public const int AP = 0;
        public int tcVault;
        public List<string> weapons;
        public List<string> weapon_upgrades;
        public List<string> base_upgrades;
    }
}
