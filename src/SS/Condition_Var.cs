/*
 * Tests an environment variable by exact string equality against Value. An unset variable reads as
 * null, so it equals only a null Value.
 */
namespace SS {
	public class Condition_Var : Condition {
		public string Name;
		public OperatorType Operator = OperatorType.Equal;
		public string Value;

		public enum OperatorType {
			Equal,
			NotEqual,
		}
		
		public override bool Succeeded() {
			bool equal = this.Environment.GetVar(Name) == Value;

			bool result = false;
			switch (Operator) {
				case OperatorType.Equal: result = equal; break;
				case OperatorType.NotEqual: result = !equal; break;
			}
			
			return result;
		}
	}
}
