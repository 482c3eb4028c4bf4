/*
 * Debug label that shows the player's current room, its node set name and the mission id. It is
 * rewritten on every room-change message. The static SwitchVisibility finds the instance in the
 * scene and toggles the label's object.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class CurrentLevelInfo : MonoBehaviour, MessagePlayerChangedRoom.ISubscriber
	{
		public LabelLocalization Label;

		public static void SwitchVisibility()
		{
			var currentLevelInfo = Utils.FindObjectOfType<CurrentLevelInfo>();
			Assertion.Check(currentLevelInfo != null, "Cannot find CurrentLevelInfo");
			// Only the label's object is toggled, so this component keeps updating the text while
			// the label is hidden.
			currentLevelInfo.Label.gameObject.SetActive(!currentLevelInfo.Label.gameObject.activeSelf);
		}

		private void Start()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}
		
		private void OnDestroy()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}
		
		public void OnPlayerChangedRoom(Room newRoom)
		{
			// The room passed in is not used; GetData reads the protagonist's current room itself.
			Label.nonLocalizedText = GetData();
		}

		private static string GetData()
		{
			// There are no null checks, so a player protagonist with a current room must exist
			// when the message arrives.
			var currentRoom = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.name;
			var setName = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.Nodes.SetName;
			var missionId = PrototypeGame.Mission.Ref.id;

			return string.Format("Room: {0}\nNodes: {1}\nMission: {2}", currentRoom, setName, missionId);
		}
	}
}
