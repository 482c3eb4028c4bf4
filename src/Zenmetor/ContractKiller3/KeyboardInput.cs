/*
 * Maps a fixed set of keys to input message types. Each frame it sends a MessageInput with true on
 * the frame a key goes down and false on the frame it comes up, so receivers get press and release
 * edges rather than a held state.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
    public class KeyboardInput : MonoBehaviour
    {
        Dictionary<KeyCode, MessageInput.Type> _keyEvents = new Dictionary<KeyCode, MessageInput.Type>
        {
            { KeyCode.Space, MessageInput.Type.Fire },
            { KeyCode.R, MessageInput.Type.Reload },
            { KeyCode.A, MessageInput.Type.Left },
            { KeyCode.W, MessageInput.Type.Forward },
            { KeyCode.D, MessageInput.Type.Right },
            { KeyCode.C, MessageInput.Type.Crouch },
        };

        MessageInput _message;

        void Awake()
        {
            _message = GameMessenger.Get<MessageInput>();
        }
	
        void Update()
        {
            CheckKeys();
        }

        void CheckKeys()
        {
            foreach (var keyEvent in _keyEvents)
            {
                CheckKey(keyEvent.Key, keyEvent.Value);
            }
        }

        void CheckKey(KeyCode keyCode, MessageInput.Type inputType)
        {
            // If a key reports both down and up in the same frame, this else-if sends only the
            // press.
            if (Input.GetKeyDown(keyCode))
            {
                _message.Send(inputType, true);
            }
            else if (Input.GetKeyUp(keyCode))
            {
                _message.Send(inputType, false);
            }
        }
    }
}
