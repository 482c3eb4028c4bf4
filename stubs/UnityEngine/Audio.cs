// Stand-in for the Unity engine: audio clips. A clip only knows its length; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}
}
