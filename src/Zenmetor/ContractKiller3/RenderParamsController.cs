/*
 * Links messages to RenderParams. When the level loads, it applies the protagonist's current room
 * settings instantly. When the player starts opening a door, it starts blending toward the next
 * room's settings, runs the room transition interpolation and announces the next room with
 * MessageRenderParamsUpdated.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RenderParamsController : MonoBehaviour, 
        LevelLoadedMessage.ISubscriber, 
        Message.ISubscriber, 
        MessagePlayerStartOpeningDoor.ISubscriber
    {
        void Awake()
        {
            // Subscribe to messages
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
        }

        void OnDestroy()
        {
            // Unsubscribe from messages
            GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
        }

        public void OnPlayerStartOpeningDoor(PlayerNode node)
        {
            Room currentRoom = node.ParentRoom.GetComponent<Room>();
            Room nextRoom = Level.Instance.GetNextRoom(currentRoom);
			// Each call creates a fresh helper holding the RenderSettings that are active at this
			// moment.
			nextRoom.GetComponent<RenderParams>().Interpolate();
            RoomTransitionInterpolator.Interpolate(currentRoom, nextRoom);


            GameMessenger.Get<MessageRenderParamsUpdated>().Send(nextRoom);
        }

        public void OnLevelLoaded()
        {
            GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.GetComponent<RenderParams>().ApplyInstant();
        }
	}
}
