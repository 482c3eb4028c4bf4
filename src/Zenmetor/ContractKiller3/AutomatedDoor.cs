/*
 * Animates a room door in response to player messages. A start-opening-door message at a finish
 * node of the door's room picks the opening clips and enters Opening. Update polls the Animation
 * until it stops, then reports opened or closed along with the room. When the player moves on, a
 * normal door hides once its room becomes the previous room. A door marked as started is instead
 * shown and closed when the player enters its room. Both handlers compare against the room given
 * by SetParentRoom.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class AutomatedDoor : MonoBehaviour, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber, MessagePlayerStartOpeningDoor.ISubscriber {
		private const string ANIM_OPENING = "SecurityDoorOpening";
		private const string ANIM_OPENING_LEFT = "SecurityDoorLeftOpening";
		private const string ANIM_OPENING_RIGHT = "SecurityDoorRightOpening";

		private enum State {
			Idle,
			Opening,
			Opened,
			Closing
		}

		private Room _room;
		private Animation _anim;
		private State _state;
		private Boolean _startedDoor;
		private string[] _currentAnimations;

		private void Awake() {
			_anim = GetComponent<Animation>();
			GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		private void OnDestroy() {
			GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		public void SetParentRoom(Room room) {
			_room = room;
		}

		public void MarkAsStartedAndHide() {
			_startedDoor = true;
			Hide();
		}

		private void Update() {
			// Opened needs no polling, and Idle also falls through without doing any work.
			if (_state == State.Opened) {
				return;
			}

			if (_state == State.Opening) {
				if (!_anim.isPlaying) {
					_state = State.Opened;
					GameMessenger.Get<MessageDoorOpened>().Send(_room);
				}
				return;
			}
			
			if (_state == State.Closing) {
				if (!_anim.isPlaying) {
					_state = State.Idle;
					GameMessenger.Get<MessageDoorClosed>().Send(_room);
				}
				return;
			}
		}
		
		public void OnPlayerChangedRoom(Room newRoom) {
			if (_startedDoor) {
				if (_room == newRoom && Level.Instance.GetPrevRoom(newRoom) != null) {
					Show();
					Close();
				}
			}
			else {
				if (_room == Level.Instance.GetPrevRoom(newRoom)) {
					Hide();
				}
			}
		}
		
		public void OnPlayerStartOpeningDoor(PlayerNode node) {
			if (_startedDoor) {
				return;
			}

			if (node.Type == PlayerNode.NodeType.Finish && _room.gameObject == node.ParentRoom) {
				Open(node.NodeOverpassType);
			}
		}

		private void Open(PlayerNode.OverpassType type) {
			// A single shared clip takes priority. Otherwise a Right overpass plays the left-leaf
			// clip and a Left overpass plays the right-leaf clip, and any other type plays both.
			if (_anim[ANIM_OPENING] != null) {
				_currentAnimations = new string[] { ANIM_OPENING };
			} else {
				switch (type) {
				case PlayerNode.OverpassType.Right:
					_currentAnimations = new string[] { ANIM_OPENING_LEFT }; break;
				case PlayerNode.OverpassType.Left:
					_currentAnimations = new string[] { ANIM_OPENING_RIGHT }; break;
				default:
					_currentAnimations = new string[] { ANIM_OPENING_LEFT, ANIM_OPENING_RIGHT }; break;
				}
			}
				
			if (_currentAnimations != null && _currentAnimations.Length > 0) {
				for (int i = 0; i < _currentAnimations.Length; ++i) {
					_anim.Play(_currentAnimations[i]);
				}
			}

			_state = State.Opening;
		}

		private void Close() {
			if (_currentAnimations != null && _currentAnimations.Length > 0) {
				for (int i = 0; i < _currentAnimations.Length; ++i) {
					// Negative speed starting from normalized time 1 plays each opening clip
					// backward from its end, so closing reuses the clips Open chose. When no clips
					// were chosen, nothing plays and Update reports the door closed on its next
					// frame.
					_anim[_currentAnimations[i]].speed = -1f;
					_anim[_currentAnimations[i]].normalizedTime = 1f;
					_anim.Play(_currentAnimations[i]);
				}
			}

			_state = State.Closing;
		}

		private void Show() {
			gameObject.SetActive(true);
		}

		private void Hide() {
			gameObject.SetActive(false);
		}
	}
}
