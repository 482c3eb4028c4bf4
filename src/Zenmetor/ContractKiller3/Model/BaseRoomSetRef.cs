/*
 * Reads its room wave sets from convertedList once the reference is cached, asserting that there
 * is at least one and that each names a room the reference can return.
 */
using System.Collections.Generic;


namespace Zenmetor.ContractKiller3.Model
{
    public class BaseRoomSetRef : EntityRef
    {
        public string convertedList;
        public List<RoomWaveSet> roomSets = new List<RoomWaveSet>();
        public string group_id;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            roomSets = RefUtils.ReadAll<RoomWaveSet>(convertedList);
            Assertion.Check(roomSets.Count > 0, "No rooms in BaseRoomSetRef: {0}", id);

            foreach (var roomSet in roomSets)
            {
                // The room is looked up only so the assertion can check it; it is not stored.
                var room = reference.Get<RoomRef>(roomSet.Room);
                Assertion.Check (room != null);
            }
        }
    }
}
