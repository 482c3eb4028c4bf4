/*
 * Groups the child actions under this object. Init collects and initialises them, Perform runs
 * them one after another in collected order within the same call, and Release releases each one
 * before dropping the list.
 */
using System.Collections.Generic;

namespace SS
{
	public class Action_List : Action
	{
        private List<Action> _actions;

        public override void Init()
        {
            base.Init();
            _actions = Element.GetChildrenOfType<Action>(transform);
            foreach(var element in _actions){
                element.Init();
            }
        }

        public override void Release()
        {
            foreach(var element in _actions){
                element.Release();
            }
            _actions = null;
            base.Release();
        }

        public override void Perform()
        {
            foreach (var action in _actions) {
                action.Perform();
            }
        }
    }
}
