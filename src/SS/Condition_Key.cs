/*
 * Succeeds on every frame while the configured key is held down.
 */
using UnityEngine;

namespace SS
{
	public class Condition_Key : Condition
	{
        public KeyCode Key;

        public override bool Succeeded()
        {
            return Input.GetKey(Key);
        }
    }
}
