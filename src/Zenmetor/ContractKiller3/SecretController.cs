/*
 * Tracks presses against a fixed button sequence. When the full sequence is entered, it sends
 * TargetObjectFunction as a message to TargetObject and starts over.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SecretController : MonoBehaviour
	{
		public SecretButton.Type[] Sequence;			// Secret sequence
		public GameObject TargetObject;					// Target GameObject
		public string TargetObjectFunction;				// Target GameObject function
		private int _currentSequencePosition;

		public void SecretButtonPressed(SecretButton.Type buttonType)
		{
			if (_currentSequencePosition > Sequence.Length - 1)
			{
				ResetSequence();
			}

			if (Sequence[_currentSequencePosition] == buttonType)
			{
				_currentSequencePosition++;

				if (_currentSequencePosition == Sequence.Length)
				{
					OnSequenceEntered();
				}
			}
			else
			{
				// A wrong press resets without counting as a new first press: with the sequence
				// TopLeft, TopRight, pressing TopLeft, TopLeft, TopRight does not fire.
				ResetSequence();
			}
		}

		private void ResetSequence()
		{
			_currentSequencePosition = 0;
		}

		private void OnSequenceEntered()
		{
			TargetObject.SendMessage(TargetObjectFunction);
			ResetSequence();
		}

		private void Start()
		{
			ResetSequence();
		}
	}
}
