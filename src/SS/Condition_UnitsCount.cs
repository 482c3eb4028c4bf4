/*
 * Compares a unit count against UnitsCount using the chosen operator. Subclasses override
 * GetUnitsCount to change what is counted, while the comparison is shared.
 */
namespace SS {
	public class Condition_UnitsCount : Condition {
		public OperatorType Operator = OperatorType.Less;
		public int UnitsCount = 0;
		
		public enum OperatorType {
			Less,
			Equal,
			NotEqual,
			Greater,
		}

		public override bool Succeeded() {
			return Check(GetUnitsCount());
		}

		/// <summary>
		/// By default this counts every unit held by the room's unit controller.
		/// </summary>
		protected virtual int GetUnitsCount() {
			return Room.UnitController.Units.Count;
		}
		
		private bool Check(int unitsCountToCheck) {
			bool? result = null;
			switch (Operator) {
			case Condition_UnitsCount.OperatorType.Less: result = unitsCountToCheck < UnitsCount; break;
			case Condition_UnitsCount.OperatorType.Equal: result = unitsCountToCheck == UnitsCount; break;
			case Condition_UnitsCount.OperatorType.NotEqual: result = unitsCountToCheck != UnitsCount; break;
			case Condition_UnitsCount.OperatorType.Greater: result = unitsCountToCheck > UnitsCount; break;
			}
			// Catches an Operator value that none of the four cases matched, such as an
			// out-of-range integer cast to the enum.
			Assertion.Check(result.HasValue, "Cannot determine result with operator = {0}", Operator);
			return result.Value;
		}
	}
}
