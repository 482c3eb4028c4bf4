/*
 * Runs its first child action after a delay. Init finds and initialises that child, Perform passes
 * it with Delay to the delayed executor under the environment's transform, and Release releases
 * it.
 */
using UnityEngine;

namespace SS
{
	public class Action_Delayed : Action
	{
        public float Delay;
        private Action _childAction;

        public override void Init()
        {
            base.Init();
            _childAction = GetChildOfType<Action>(transform);
            _childAction.Init();
        }

        public override void Release()
        {
            _childAction.Release();
            _childAction = null;
            base.Release();
        }

        public override void Perform()
        {
            DelayedActionExecutor.Execute(_childAction, Delay, Environment.transform);
        }
	}
}
