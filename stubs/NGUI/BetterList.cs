// Stand-in for NGUI: BetterList<T>, NGUI's growable list with a public size.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, System.Math.Max(8, size * 2));
		buffer[size++] = item;
	}

	public int IndexOf(T item)
	{
		for (int i = 0; i < size; ++i) if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		// An index outside 0 to size - 1 is not checked here, unlike NGUI, which then does
		// nothing.
		--size;
		System.Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public T[] ToArray()
	{
		var result = new T[size];
		System.Array.Copy(buffer, result, size);
		return result;
	}
}
