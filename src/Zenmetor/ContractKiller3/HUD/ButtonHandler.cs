/*
 * Turns NGUI press and release events on this object into MessageInput sends of the configured
 * type. Awake asserts that the type is set and caches the message instance that OnPress uses.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class ButtonHandler : MonoBehaviour
	{
		public MessageInput.Type InputType;

		private MessageInput _message;

		private void OnPress(bool pressed)
		{
			_message.Send(InputType, pressed);
		}
		
		private void Awake()
		{
			Assertion.Check(InputType != MessageInput.Type.NotSet, this, "ButtonPlayerControl on {0} must have it inputType set", gameObject.name);
			_message = GameMessenger.Get<MessageInput>();
		}

		private void OnDestroy()
		{
			_message = null;
		}
	}
}
