/*
 * Static helpers shared across the game: null-tolerant delegate calls, random and weighted picks,
 * list appending, null assertions, enum parsing, and string joining, bracket extraction,
 * abbreviations and dictionary packing. Most are independent; the JoinToString overloads all end
 * in the three-argument one, which PackDictionaryToString also uses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class LangUtils
{
	/// <summary>
	/// As an extension it can be called on a null event field; each overload calls the delegate
	/// only if it is non-null.
	/// </summary>
	public static void InvokeEvent(this Action del)
	{
		if (del != null)
		{
			del();
		}
	}

	public static void InvokeEvent<T>(this Action<T> del, T param)
	{
		if (del != null)
		{
			del(param);
		}
	}

	public static void InvokeEvent<T1, T2>(this Action<T1, T2> del, T1 param1, T2 param2)
	{
		if (del != null)
		{
			del(param1, param2);
		}
	}

	public static void InvokeEvent<T1, T2, T3>(this Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
	{
		if (del != null)
		{
			del(param1, param2, param3);
		}
	}

	public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
	{
		if (del != null)
		{
			del(param1, param2, param3, param4);
		}
	}

	public static T GetRandomElement<T>(List<T> list)
	{
		// A value from 0 to 1 is multiplied by the count and floored: 0.6 with 5 items gives index
		// 3.
		return list[Mathf.FloorToInt(UnityEngine.Random.value * list.Count)];
	}

	/// <summary>
	/// A draw in 0..sum is reduced by each weight in turn until it reaches zero or below; with
	/// {a:1, b:3} and a draw of 2.5, a leaves 1.5 and b leaves -1.5, so b is returned.
	/// </summary>
	public static T GetRandomByWeights<T>(this Dictionary<T, float> dictionary)
	{
		Assertion.Check(dictionary.Count > 0);

		float sum = 0;
		foreach (var item in dictionary)
		{
			Assertion.Check(item.Value >= 0);
			sum += item.Value;
		}

		float random = UnityEngine.Random.Range(0, sum);
		foreach (var item in dictionary)
		{
			random -= item.Value;
			if (random <= 0)
			{
				return item.Key;
			}
		}

		Assertion.Fail();
		return default(T);
	}

	public static void AddArray<T>(this List<T> list, T[] data)
	{
		for (int i = 0; i < data.Length; i ++)
		{
			list.Add(data[i]);
		}
	}
	public static void AddCollection<T>(this List<T> list, IEnumerable<T> data)
	{
		if (data != null)
		{
			foreach (T t in data)
			{
				list.Add(t);
			}
		}
	}

	
	public static T Assert<T>(T obj, string errMsg)
	{
		// Value types are refused; the Equals(null) branch catches references that report
		// themselves equal to null, such as destroyed Unity objects.
		if (obj is ValueType)
		{
			throw new Exception("Assertion for value types are not allowed.");
		}
		else if (obj != null && obj.Equals(null))
		{
			throw new Exception("Assert(): " + errMsg);
		}
		else if (obj == null)
		{
			throw new Exception("Assert(): " + errMsg);
		}
		return obj;
	}

	public static T StringToEnum<T>(string input)
	{
		return (T)Enum.Parse(typeof(T), input, true);
	}
	
	public static string ExtractSubtringInBrackets(this string str, string openingBracket, string endingBracket)
	{
		// Uses the first opening and the last closing bracket and starts one character after the
		// opening one, so "a(b(c))d" gives "b(c)"; otherwise the result is an empty string.
		int idx = str.IndexOf(openingBracket);
		int idx2 = str.LastIndexOf(endingBracket);
		if ((idx >= 0) && (idx2 >= 0) && (idx2 > idx)) // brackets found
		{
			return str.Substring(idx + 1, idx2 - idx - 1);
		}
		return string.Empty;
	}

	public static void Override<T>(ref T origin, T other)
	{
		if (other != null)
		{
			origin = other;
		}
	}

	/// <summary>Convert list to seprated by comma string</summary>
	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter)
	{
		return JoinToString(items, converter, ",");
	}

	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter, string separator)
	{
		// Each item gets a trailing separator and the last one is trimmed: a, b with "," builds
		// "a,b," and returns "a,b".
		StringBuilder builder = new StringBuilder();
		foreach (T item in items)
		{
			builder.Append(converter(item) + separator);
		}
		
		string result = builder.ToString();
		if (separator != string.Empty && result.EndsWith(separator))
		{
			result = result.Substring(0, result.Length - separator.Length);
		}
		return result;
	}

	/// <summary>Convert string list to seprated by comma string</summary>
	public static string JoinToString(IEnumerable<string> items)
	{
		return JoinToString(items, (s) => { return s; });
	}

	/// <summary>dictionary with string keys to string</summary>
	public static string PackDictionaryToString<V>(Dictionary<string, V> data)
	{
		return LangUtils.JoinToString(data.Keys, k => k + ":" + data[k].ToString(), ",");
	}

	/// <summary>string to dictionary with string keys</summary>
	public static Dictionary<string, V> UnPackDictionaryFromString<V>(string data, Func<string, V> valueCaster)
	{
		Dictionary<string, V> unpackedData = new Dictionary<string, V>();
		// Empty pieces are skipped and only the first colon splits, so "id:a:b" maps id to "a:b";
		// a repeated key makes Add throw.
		foreach (string pair in data.Split(','))
		{
			if (pair.Length == 0) continue;
			string[] keyValue = pair.Split(new char[] { ':' }, 2);
			unpackedData.Add(keyValue[0], valueCaster(keyValue[1]));
		}
		return unpackedData;
	}

	public static bool IsStringContains(string[] list, string str)
	{
		foreach (string s in list)
		{
			if (s == str) return true;
		}
		return false;
	}

	/// <summary>For konPName = Normal Collector return NC</summary>
	public static string AsAbbreviature(this string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}
		
		StringBuilder builder = new StringBuilder();
		// Runs of separators leave empty pieces that are ignored, so "normal__collector" also
		// gives "NC".
		string[] subStrings = s.Split(new char[] { ' ', '_' });
		foreach (string str in subStrings)
		{
			if (str.Length > 0)
			{
				builder.Append(str[0]);
			}
		}
		return builder.ToString().ToUpper();
	}

	public static DateTime GetEarliestDateTime(DateTime d1, DateTime d2)
	{
		return d1 < d2 ? d1 : d2;
	}
}
