/*
 * Switches a referenced sequence on or off by activating or deactivating its GameObject, according
 * to the chosen state.
 */
using UnityEngine;

namespace SS
{
	public class Action_SequenceState : Action
	{
        public enum State { Enabled, Disabled };

        public Sequence sequence;
        public State state;

        public override void Perform()
        {
            switch (state) {
                case State.Enabled:
                    sequence.gameObject.SetActive(true);
                    break;
                case State.Disabled:
                    // Deactivating the GameObject also stops its components from receiving Update
                    // calls.
                    sequence.gameObject.SetActive(false);
                    break;
            }
        }
    }
}
