/*
 * Builds the mission settings for a run: either a PvE mission wrapping an existing MissionRef, or
 * a PvP attack on another player's base. For PvP, a fresh MissionRef is made from the base's room
 * set, its objective is set to KillBoss, and AI and sentry levels are copied from the base or, in
 * the walled garden, from the current bot. Boss guards are picked from the opponent's sniper and
 * assault weapon strength. Properties have private setters and are filled by the static factory
 * methods. GetEnemyLevel later reads the levels stored in Ref.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
    public class MissionDescriptor
    {
        // ------------------------------------
        // --- Public instance variables
        // ------------------------------------

        public bool IsWalledGarden { get; private set; }
        public bool IsPVP { get; private set; }
        public bool IsRevenge { get; private set; }
        public bool IsWeaponTrial
        {
            get
            {
                // Reads Ref, so it needs a descriptor built by one of the factory methods.
                return Ref.mission_type == MissionType.trial;
            }
        }
        public int Power { get; private set; }
        public PVPBossData pvpBossData { get; private set; }
        public MissionRef Ref { get; private set; }
        public DroneRef DroneRef { get; private set; }

        /// <summary>
        /// Keeps the given MissionRef itself rather than a copy. Power stays 0, and pvpBossData and
        /// DroneRef stay null.
        /// </summary>
        public static MissionDescriptor CreatePVE(MissionRef missionRef)
        {
            MissionDescriptor desc = new MissionDescriptor();

            desc.IsPVP = false;
            desc.IsRevenge = false;

            desc.Ref = missionRef;

            return desc;
        }


        public static MissionDescriptor CreatePVP(BaseDescriptor baseDesc, string opponentDrone, List<string> opponentWeapons, List<string> opponentWeaponsUpgrades, bool revenge)
        {
            MissionDescriptor desc = new MissionDescriptor();

            desc.pvpBossData = GetBossData(baseDesc, opponentWeapons, opponentWeaponsUpgrades);

            desc.IsPVP = true;
            desc.IsRevenge = revenge;
            desc.IsWalledGarden = false;

            // Ref is a new MissionRef for each call, so overwriting objective changes only this
            // descriptor.
            desc.Ref = CreateMissionRefFromBase(baseDesc);
            desc.Ref.objective = ObjectiveType.KillBoss;
            desc.Power = baseDesc.power;

            // With no opponent drone, DroneRef stays null. Otherwise the drone is looked up at the
            // base's sentry gun level.
            if (!string.IsNullOrEmpty(opponentDrone))
            {
                desc.DroneRef = Env.play.rules.GetDroneForLevel(opponentDrone, baseDesc.sentry_gun_level);
            }

            return desc;
        }


        public static MissionDescriptor CreatePVPWalledGarden(BaseDescriptor baseDesc, string opponentDrone, List<string> opponentWeapons, List<string> opponentWeaponsUpgrades, string ID)
        {
            MissionDescriptor desc = new MissionDescriptor();

            desc.pvpBossData = GetBossData(baseDesc, opponentWeapons, opponentWeaponsUpgrades);

            desc.IsPVP = true;
            desc.IsRevenge = false;
            desc.IsWalledGarden = true;

            desc.Ref = CreateMissionRefFromBase(baseDesc);
            desc.Ref.objective = ObjectiveType.KillBoss;
            desc.Ref.id = ID;
            desc.DroneRef = null;

            // The bot's AI and sentry gun levels overwrite the ones CreateMissionRefFromBase
            // copied from the base, while Power still comes from the base.
            PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();
            desc.Ref.ai_level = bot.ai_level;
            desc.Ref.sentry_gun_level = bot.sentry_gun_level;

            desc.Power = baseDesc.power;

            return desc;
        }

        /// <summary>
        /// In PvP the level is fixed by Ref, and explosives reuse ai_level. An unsupported type
        /// reaches -1 after Assertion.Fail. In PvE the level is rolled fresh on each call.
        /// </summary>
        public int GetEnemyLevel(UpgradableType upgradableType)
        {
            if (this.IsPVP)
            {
                switch (upgradableType)
                {
                    case UpgradableType.ai:
                        return this.Ref.ai_level;

                    case UpgradableType.sentry_gun:
                        return this.Ref.sentry_gun_level;

                    case UpgradableType.explosives:
                        return this.Ref.ai_level;

                    default:
                        Assertion.Fail("Unsupported upgradable type \"{0}\"!", upgradableType);
                        break;
                }

                return -1;
            }

            // Unity's integer Range excludes its upper bound, hence the +1. For example, min 3 and
            // max 5 yields 3, 4 or 5.
            return UnityEngine.Random.Range(this.Ref.enemies_level_min, this.Ref.enemies_level_max + 1);
        }

        // ------------------------
        // Private methods
        // ------------------------
        private static PVPBossData GetBossData(BaseDescriptor baseDescriptor, List<string> opponentWeapons, List<string> opponentWeaponsUpgrades)
        {
            // For each boss class, this takes the last guard in reference order whose power does
            // not exceed the opponent's weapon power, else the first guard of that class. For
            // example, snipers with power 10, 20 and 30 in that order give 20 for power 25, and
            // fall back to 10 for power 5.
            int sniperPower = 0;
            int assaultPower = 0;

            // Get Sniper and assault weapon strength indicator
            OpponentDataUtils.GetSniperRifle(Env.play.reference, opponentWeapons, opponentWeaponsUpgrades, out sniperPower);
            OpponentDataUtils.GetAssaultRifle(Env.play.reference, opponentWeapons, opponentWeaponsUpgrades, out assaultPower);

            List<GuardRef> guardsList = Env.play.reference.GetAll<GuardRef>();

            // try find the strongest sniper that may be dangerous
            GuardRef sniperBoss = guardsList.FindLast(gr => ((gr.enemyClass.Equals("sniper_boss_pvp"))) && (gr.power <= sniperPower));
            // try find the strongest assault that may be dangerous
            GuardRef assaultBoss = guardsList.FindLast(gr => ((gr.enemyClass.Equals("assault_boss_pvp"))) && (gr.power <= assaultPower));

            // If there is no sniper it mean that the opponent is really weak let's try find the weakest sniper
            if (sniperBoss == null)
                sniperBoss = guardsList.Find(gr => ((gr.enemyClass.Equals("sniper_boss_pvp"))));
            if (assaultBoss == null)
                assaultBoss = guardsList.Find(gr => ((gr.enemyClass.Equals("assault_boss_pvp"))));

            // Order matters here: the sniper boss id comes first and the assault boss id second.
            string[] gunmans = new string[] { sniperBoss.id, assaultBoss.id };

            return new PVPBossData(baseDescriptor.player_health, gunmans);
        }


        private static MissionRef CreateMissionRefFromBase(BaseDescriptor baseDesc)
        {
            // The base's RoomSetId selects which room layout the attacker plays through.
            BaseRoomSetRef BaseRoomSetRef = Env.play.reference.Get<BaseRoomSetRef>(baseDesc.RoomSetId);
            MissionRef missionRef = CreateFromPVPData(BaseRoomSetRef);
            missionRef.ai_level = baseDesc.ai_level;
            missionRef.sentry_gun_level = baseDesc.sentry_gun_level;

            return missionRef;
        }

        private static MissionRef CreateMissionRefFromIds(List<string> roomIds)
        {
            return CreateFromIDsData(roomIds);
        }

        private static MissionRef CreateFromIDsData(List<string> roomIds)
        {
            MissionRef mission = new MissionRef();
            mission.room_wave_sets = new List<RoomWaveSet>();
            foreach (var roomId in roomIds)
            {
                // Each room id becomes a RoomWaveSet with a null second argument and the same
                // fixed weapon and item types.
                mission.room_wave_sets.Add(new RoomWaveSet(roomId, null, WeaponType.Assault, WeaponType.Energy, CountableItem.Type.knife, CountableItem.Type.sticky_grenade));
            }
            return mission;
        }

        private static MissionRef CreateFromPVPData(BaseRoomSetRef baseRoomSet)
        {
            MissionRef mission = new MissionRef();
            // The room set's own list is assigned rather than copied, so changes to room_wave_sets
            // affect the reference data.
            mission.room_wave_sets = baseRoomSet.roomSets;
            return mission;
        }
    }
}
