/*
 * Base for conditions built from child conditions. Init collects and initialises them, Release
 * releases them, and subclasses combine their results.
 */
using System.Collections.Generic;

namespace SS
{
	public abstract class Condition_List : Condition
	{
        private List<Condition> _conditions;

        public override void Init()
        {
            base.Init();
            _conditions = Element.GetChildrenOfType<Condition>(transform);
            foreach (var element in _conditions) {
                element.Init();
            }
        }

        public override void Release()
        {
            foreach (var element in _conditions) {
                element.Release();
            }
            _conditions = null;
            base.Release();
        }

        protected List<bool> ConditionResults()
        {
            // Evaluates every child on each call with no early exit, even when one result already
            // decides the outcome.
            return _conditions.ConvertAll(condition => condition.Succeeded());
        }
	}
}
