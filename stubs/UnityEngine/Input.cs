// Stand-in for the Unity engine: Input. There is no device: no key or mouse button is ever pressed;
// the mouse position is what the host sets.

namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }

		internal static void Reset()
		{
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key)
		{
			return false;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}
	}

	public enum KeyCode
	{
		Space = 32,
		A = 97,
		C = 99,
		D = 100,
		J = 106,
		P = 112,
		R = 114,
		S = 115,
		U = 117,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
	}
}
