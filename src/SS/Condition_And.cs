/*
 * Succeeds when every child condition succeeds, and therefore also when there are no children.
 */
namespace SS
{
	public class Condition_And : Condition_List
	{
        public override bool Succeeded()
        {
			var results = ConditionResults();
			foreach(var res in results){
				if(res == false) return false;
			}
			return true;
        }
    }
}
