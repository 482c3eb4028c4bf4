// Stand-in for the Unity engine: ScriptableObject (data assets) and TextAsset (text or binary files in Resources).
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = Create(type);
			SendCreated(so);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal static ScriptableObject Create(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.assets.Add(so);
			return so;
		}

		internal static void SendCreated(ScriptableObject so)
		{
			foreach (var message in new[] { "Awake", "OnEnable" })
			{
				var method = Messages.FindMethod(so.GetType(), message);
				if (method != null)
					Engine.Call(so, method, null);
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(string.Empty)
		{
		}

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
