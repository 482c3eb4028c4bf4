/*
 * Data record for an offer: how often it repeats, which mission map, mission result or energy
 * event triggers it, the reward item and zone ids, and three localization ids for its text.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class CVAOfferRef : EntityRef
    {
        /// <summary>
        /// Each member is its own bit, so values combine: PVE | PVP is 2 | 16 = 18. None is bit 1
        /// rather than 0.
        /// </summary>
        [System.Flags]
        public enum MissionMapType
	    {
            None    = 1 << 0,
            PVE     = 1 << 1,
            PVELong = 1 << 2,
            PVEShort = 1 << 3,
            PVP     = 1 << 4,
            PVPLong = 1 << 5,
            PVPShort = 1 << 6
        }

        public enum MissionResultType
        {
            None    = 0,
            Fail    = 1,
            Success = 2
        }

        public enum EventType
        {
            Mission = 0,
            Energy = 1,
            MissionDoubleReward = 2
        }

        public enum EnergyEventType
        {
            None = 0,
            FullLost = 1,
            EveryTime = 2
        }
        
        public float                    periodInHours;

        public MissionMapType           mapType;
        public MissionResultType        missionResult;

        public EventType                eventType;
        public string                   missionTypes;

        public EnergyEventType          energyEventType;

        public string                   rewardItemId;

        /// <summary>
        /// Not initialized here, so it stays null unless assigned.
        /// </summary>
        public List<string>             adColonyZoneIds;

        public string                   lid_titleOffer;
        public string                   lid_text1Offer;
        public string                   lid_text2Offer;
    }
}
