// Stand-in for the Unity engine: PlayerPrefs, kept as JSON in Application.persistentDataPath/PlayerPrefs.json
// ({"ints":{...},"floats":{...},"strings":{...}}; read on first use, written on Save and on every change).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values()
		{
			if (values != null)
				return values;
			values = new Dictionary<string, object>();
			if (File.Exists(FilePath))
			{
				var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(FilePath));
				foreach (var p in stored.ints ?? new Dictionary<string, int>())
					values[p.Key] = p.Value;
				foreach (var p in stored.floats ?? new Dictionary<string, float>())
					values[p.Key] = p.Value;
				foreach (var p in stored.strings ?? new Dictionary<string, string>())
					values[p.Key] = p.Value;
			}
			return values;
		}

		sealed class Stored
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, float> floats { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		/// <summary>
		/// In this stub each Set writes the whole file at once; Unity keeps changes in memory until
		/// Save or application quit.
		/// </summary>
		static void Set(string key, object value)
		{
			Values()[key] = value;
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? string.Empty);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values().TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values().TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values().TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			var tmp = FilePath + ".tmp";
			var stored = new Stored { ints = new Dictionary<string, int>(), floats = new Dictionary<string, float>(), strings = new Dictionary<string, string>() };
			foreach (var p in Values())
			{
				if (p.Value is int i)
					stored.ints[p.Key] = i;
				else if (p.Value is float f)
					stored.floats[p.Key] = f;
				else
					stored.strings[p.Key] = (string)p.Value;
			}
			File.WriteAllText(tmp, JsonSerializer.Serialize(stored, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(tmp, FilePath, true);
		}

		internal static void Reload()
		{
			values = null;
		}
	}
}
