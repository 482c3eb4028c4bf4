/*
 * Drives the scripted sequences of one room and stores their string variables. On Start it caches
 * the enclosing Room and its direct Sequence children, then subscribes to two messages. The first
 * room-activated message for its own room runs the optional single start Action child. The first
 * player-changed-room message for its own room initializes the sequences. Each subscription is
 * dropped after its one match, and OnDestroy releases the sequences and unsubscribes.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS {
	public class Environment : MonoBehaviour, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber, MessageRoomActivated.ISubscriber {
		public class Logger : LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("SS.Environment");
			}
		}

		private Room _room;
		private List<Sequence> _sequences;
		private Dictionary<string, string> _variables = new Dictionary<string, string>();

		public void SetVar(string varName, string varValue) {
			// Overwrites any earlier value stored under the same name.
			_variables[varName] = varValue;
			Logger.Info("{0} = {1}", varName, varValue);
		}

		public string GetVar(string varName) {
			string varValue;
			if (_variables.TryGetValue(varName, out varValue)) {
				return varValue;
			}
			return null;
		}
		
		private void Start() {
			StoreCurrentRoom();
			CollectSequences();
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);

			GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
		}

		private void OnDestroy() {
			ReleaseSequences();
			GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
			_room = null;
			_sequences = null;
			_variables = null;
		}

		public void OnRoomActivated(Room newRoom) {
			if (newRoom == _room) {
				ExecuteStartAction();
				GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
			}
		}

		public void OnPlayerChangedRoom(Room newRoom) {
			if (newRoom == _room) {
				InitSequences();
				GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
			}
		}

		private void StoreCurrentRoom() {
			_room = Element.FindInParent<Room>(transform);
			Assertion.Check(_room != null, "Environment {0} must have Room object in parents", name);
		}

		private void CollectSequences() {
			_sequences = Element.GetChildrenOfType<Sequence>(transform);
		}
		
		private void InitSequences() {
			foreach (Sequence sequence in _sequences) {
				sequence.Init();
			}
		}

		private void ReleaseSequences() {
			foreach (Sequence sequence in _sequences) {
				// A sequence may already be destroyed by this point, because each Sequence can
				// destroy its own object after performing.
				if (sequence != null) {
					sequence.Release();
				}
			}
		}

		private Action FindStartAction() {
			List<Action> actions = Element.GetChildrenOfType<Action>(transform);
			Assertion.Check(actions.Count <= 1, "Environment {0} can have only 0 or 1 child actions", name);
			return actions.Count == 1 ? actions[0] : null;
		}

		private void ExecuteStartAction() {
			Action startAction = FindStartAction();
			if (startAction != null) {
				startAction.Init();
				startAction.Perform();
				// The start action's object is destroyed after one run, so a later search cannot
				// find it again.
				Destroy(startAction.gameObject);
			}
		}
	}
}
