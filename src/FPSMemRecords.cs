/*
 * Defines a key-to-text record and abstract MonoBehaviours whose subclasses fill such a record.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPSMemRecord
{
	public readonly Dictionary<string, string> values = new Dictionary<string, string>();

	/// <summary>
	/// Uses the indexer, so adding an existing key replaces its value instead of throwing.
	/// </summary>
	public void Add(string key, string value)
	{
		values[key] = value;
	}

	public void Add(string key, int value)
	{
		values[key] = value.ToString();
	}
}

public abstract class FPSMemDataAbstract : MonoBehaviour
{
	protected abstract void Fill(FPSMemRecord record);
}

public class FPSMemSpyRecord : FPSMemRecord
{
}

public abstract class FPSMemSpyDataAbstract : MonoBehaviour
{
	protected abstract void Fill(FPSMemSpyRecord record);
}
