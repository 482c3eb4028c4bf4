/*
 * Keeps the room an actor is in and raises roomChangedEvent when it changes. For traveling actors,
 * each finished trip sets the room from the destination node's parent.
 */
using System;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
  public class RoomBehaviour : Zenmetor.Actor.Actor.Behaviour
  {
    private ITravelingBehaviour _travelingBehaviour;

    public Room CurrentRoom { get; private set; }

    public event Action<Room> roomChangedEvent;

    public void SetRoom(Room room)
    {
      var prevRoom = CurrentRoom;
      CurrentRoom = room;
      // Setting the same non-null room twice fires once. A null previous room always fires, even
      // if the new one is also null.
      if (prevRoom == null || prevRoom != CurrentRoom)
      {
        if (roomChangedEvent != null)
          roomChangedEvent(CurrentRoom);
      }
    }

    public bool InSameRoom(RoomBehaviour other)
    {
      // Two actors with no room both count as in the same room.
      return other.CurrentRoom == CurrentRoom;
    }

    public override void Init(Zenmetor.Actor.Actor actor)
    {
      base.Init(actor);
      if (actor is IActorTraveler)
      {
        _travelingBehaviour = (actor as IActorTraveler).travelingBehaviour;
        _travelingBehaviour.travelFinishedEvent += TravelingToNodeFinished;
      }
    }

    public override void Cleanup()
    {
      if (_travelingBehaviour != null)
      {
        // Unsubscribes so a pooled or destroyed actor stops receiving travel events.
        _travelingBehaviour.travelFinishedEvent -= TravelingToNodeFinished;
        _travelingBehaviour = null;
      }
      
      CurrentRoom = null;
      
      base.Cleanup();
    }

    private void TravelingToNodeFinished(UnitNode node)
    {
      SetRoom(node.ParentRoom.GetComponent<Room>());
    }
    
  }
}
