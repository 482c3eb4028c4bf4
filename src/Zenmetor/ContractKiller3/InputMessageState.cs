/*
 * Mirrors the pressed state of every MessageInput type from input messages, so callers can poll
 * whether an input is held instead of handling each event.
 */
namespace Zenmetor.ContractKiller3
{
	using System; 
	using System.Collections.Generic; 
	using UnityEngine;
	using static Message;


	public class InputMessageState : MonoBehaviour, ISubscriber, MessageInput.ISubscriber
	{
		private Dictionary<MessageInput.Type, bool> _inputState = new Dictionary<MessageInput.Type, bool>();

		public bool IsActive(MessageInput.Type inputType)
		{
			// Plain indexer lookup. Every enum value is seeded in Awake, so this answers for any
			// type after Awake; before Awake it throws KeyNotFoundException.
			return _inputState[inputType];
		}

		private void Awake()
		{
			_inputState.Clear();

			// Seeding every enum value with false lets IsActive answer for inputs that have never
			// been received.
			foreach(MessageInput.Type type in Enum.GetValues(typeof(MessageInput.Type)))
			{
				_inputState.Add(type, false);
			}

			GameMessenger.Get<MessageInput>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			_inputState[inputType] = pressed;
		}
	}
}
