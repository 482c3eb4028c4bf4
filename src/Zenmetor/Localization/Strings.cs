/*
 * Looks up localized text by id in a table that is loaded lazily for the current locale. The table
 * merges a built-in Resources text file with one from the loaded asset bundles, falling back first
 * to the default locale and then to an empty table. Setting Locale drops the cached table and
 * raises OnLocaleChanged. A lookup that misses returns the id or text unchanged, so untranslated
 * text still shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Localization
{
	public static class Strings
	{
		private const string DefaultLocale = "en";
		private const string TablePath = "Strings/";
		private const string PackTablePath = "Assets/AssetBundles/Localization/";

		private static string _locale;
		private static Dictionary<string, string> _table;

		public static event Action<string> OnLocaleChanged;

		public static string Locale
		{
			// Setting null makes the locale "en" again.
			get { return _locale ?? DefaultLocale; }
			set
			{
				_locale = value;
				// The table is cleared before the event is raised, so handlers that read strings
				// trigger a load for the new locale.
				_table = null;
				OnLocaleChanged.InvokeEvent(Locale);
			}
		}

		public static string GetString(string lid)
		{
			if (lid == null)
			{
				return string.Empty;
			}
			string text;
			// A missing id returns the id itself.
			return Table.TryGetValue(lid, out text) ? text : lid;
		}

		public static string GetStringFormat(string lid, params object[] args)
		{
			return string.Format(GetString(lid), args);
		}

		public static string GetParticularString(string context, string text)
		{
			if (text == null)
			{
				return string.Empty;
			}
			string result;
			// The context-qualified key is tried first, so context "menu" with text "Open" looks
			// up "menu|Open" and then "Open".
			if (Table.TryGetValue(context + "|" + text, out result) || Table.TryGetValue(text, out result))
			{
				return result;
			}
			return text;
		}

		public static string GetParticularStringFormat(string context, string text, params object[] args)
		{
			return string.Format(GetParticularString(context, text), args);
		}

		private static Dictionary<string, string> Table
		{
			get
			{
				if (_table == null)
				{
					// Tried in this order: current locale, default locale, empty table. The result
					// is cached until Locale is set.
					_table = LoadTable(Locale) ?? LoadTable(DefaultLocale) ?? new Dictionary<string, string>();
				}
				return _table;
			}
		}

		// The built-in table of the locale, under the table of the loaded localization pack.
		private static Dictionary<string, string> LoadTable(string locale)
		{
			TextAsset builtIn = Resources.Load<TextAsset>(TablePath + locale);
			TextAsset packed = Zenmetor.AssetBundles.AssetBundles.Load(PackTablePath + locale + ".txt") as TextAsset;
			if (builtIn == null && packed == null)
			{
				return null;
			}
			// Either source may be missing; entries from the pack overwrite built-in entries with
			// the same key.
			Dictionary<string, string> table = Parse(builtIn != null ? builtIn.text : string.Empty);
			if (packed != null)
			{
				foreach (KeyValuePair<string, string> entry in Parse(packed.text))
				{
					table[entry.Key] = entry.Value;
				}
			}
			return table;
		}

		private static Dictionary<string, string> Parse(string content)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			foreach (string line in content.Split('\n'))
			{
				string entry = line.TrimEnd('\r');
				int tab = entry.IndexOf('\t');
				// Lines with no tab or with an empty key are skipped, as are lines starting with
				// '#'.
				if (tab <= 0 || entry.StartsWith("#"))
				{
					continue;
				}
				// The value is everything after the first tab, and a later duplicate key
				// overwrites an earlier one; the line "hi\tA\\nB" gives key "hi" and the value A,
				// a newline, then B.
				table[entry.Substring(0, tab).Replace("\\n", "\n")] = entry.Substring(tab + 1).Replace("\\n", "\n");
			}
			return table;
		}
	}
}
