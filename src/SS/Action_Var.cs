/*
 * Stores the configured Name and Value as an environment variable.
 */
namespace SS
{
	public class Action_Var : Action
	{
		public string Name;
		public string Value;

        public override void Perform()
        {
			Environment.SetVar(Name, Value);
        }
	}
}
