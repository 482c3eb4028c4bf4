/*
 * Float setting stepped between a minimum and a maximum; the default value is stored without
 * clamping.
 */
namespace Zenmetor.ContractKiller3
{
	public class PrototypeParameter
	{
        public readonly float MinValue;
        public readonly float MaxValue;
        public readonly float Step;
        public float Value;

        public PrototypeParameter(float min, float max, float step, float defValue)
		{
            MinValue = min;
            MaxValue = max;
            Step = step;
            Value = defValue;
		}

        public PrototypeParameter(PrototypeParameter parameter)
        {
            MinValue = parameter.MinValue;
            MaxValue = parameter.MaxValue;
            Step = parameter.Step;
            Value = parameter.Value;
        }

		/// <summary>
		/// Example: with range 0 to 1 and step 0.3, a value of 0.9 becomes 1.2 and is clamped to 1.
		/// </summary>
		public void IncreaseValue()
		{
			Value += Step;
			if (Value > MaxValue) Value = MaxValue;
		}

		public void DecreaseValue()
		{
			Value -= Step;
			if (Value < MinValue) Value = MinValue;
		}

		public int IntValue()
		{
			return (int)Value;
		}

		/// <summary>
		/// The int cast truncates toward zero, so 1.7 gives true while 2 or 0.9 give false.
		/// </summary>
		public bool BoolValue()
		{
			return IntValue() == 1;
		}
	}
}
