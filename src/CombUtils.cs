/*
 * Enumerates every ordering of a list lazily by recursion, each as a new list; an empty list
 * yields none.
 */
using System.Collections.Generic;

public static class CombUtils
{
	public static IEnumerable<List<T>> Permutations<T>(List<T> source)
	{
		if (source.Count == 1)
			yield return new List<T>(source);

		for (int i = 0; i < source.Count; i++)
		{
			T head = source[i];
			List<T> tail = new List<T>(source);
			tail.RemoveAt(i);

			foreach (List<T> permutatedTail in Permutations<T>(tail))
			{
				// The head goes last: [a, b] yields [b, a], then [a, b].
				permutatedTail.Add(head);

				yield return permutatedTail;
			}
		}
	}
}
