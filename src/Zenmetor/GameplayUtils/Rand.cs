/*
 * Xorshift generator whose single instance Init seeds from the tick count; a zero seed is replaced
 * because a zero state never changes.
 */
namespace Zenmetor.GameplayUtils
{
	public class Rand
	{
		private uint _state;

		public static Rand instance { get; private set; }

		private Rand(uint seed)
		{
			_state = seed == 0 ? 2463534242u : seed;
		}

		public static void Init()
		{
			instance = new Rand((uint)System.Environment.TickCount);
		}

		public uint uintValue
		{
			get
			{
				_state ^= _state << 13;
				_state ^= _state >> 17;
				_state ^= _state << 5;
				return _state;
			}
		}

		public static float GetFloatValue(uint value)
		{
			// Keeps the top 24 bits and divides by 2^24, so 0 gives 0 and 0xFFFFFFFF gives just
			// under 1.
			return (value >> 8) / 16777216f;
		}
	}
}
