/*
 * Turns a semicolon-separated text of boss levels into BossLevelSettings objects once the
 * reference is cached, next to flat health and damage multipliers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    public class AIBossPVPRef : EntityRef
    {
        public float health_multiplier;
        public float damage_multiplier;
        public string listOfBossLevels;
        public List<BossLevelSettings> boss_sets = new List<BossLevelSettings>();
        
        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            // Empty pieces are dropped, so a trailing ';' adds no level; a null listOfBossLevels
            // makes Split throw.
            var sets = listOfBossLevels.Split(';').Where(s => s.Length > 0).ToArray();
            boss_sets = new List<BossLevelSettings>();
            for (var i = 0; i < sets.Length; ++i)
            {
                // Invariant culture makes '.' the decimal mark. For example, "1.5,2,0.3" gives
                // max_power 1.5, aiming_time 2 and flash_time 0.3. A piece with fewer than three
                // numbers is skipped, extra numbers are ignored, and any piece that is not a
                // number throws FormatException.
                var floats = sets[i].Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (floats.Length >= 3)
                {
                    var set = new BossLevelSettings(floats[0], floats[1], floats[2]);
                    boss_sets.Add(set);
                }
            }
        }
        
        public class BossLevelSettings
        {
            public float max_power;
            public float aiming_time;
            public float flash_time;

            public BossLevelSettings(float power, float aiming_t, float flash_t)
            {
                max_power = power;
                aiming_time = aiming_t;
                flash_time = flash_t;
            }
        }
    }
}
