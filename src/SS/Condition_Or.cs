/*
 * Succeeds when at least one child succeeds; with no children it fails.
 */
namespace SS
{
	public class Condition_Or : Condition_List
	{
        public override bool Succeeded()
        {
			var results = ConditionResults();
			foreach(var res in results){
				if(res == true) return true;
			}
			return false;
        }
    }
}
