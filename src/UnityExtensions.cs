/*
 * Static extension helpers. The Transform setters rebuild a Vector3 from the current components,
 * write it back in one assignment and return the same Transform so calls chain, e.g.
 * t.SetX(1).SetLocalScale(2). Every GetRandom overload ends in the IList<T> version, and Zip
 * checks its arguments before handing off to a separate iterator.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public static class UnityExtensions 
{
	public static Transform SetPosition(this Transform t, float x, float y, float z)
	{
		t.position = new Vector3(x, y, z);
		return t;
	}

	/// <summary>
	/// Changes only world X; Y and Z are read back from the current world position so they keep
	/// their values.
	/// </summary>
	public static Transform SetX(this Transform t, float x)
	{
		var y = t.position.y;
		var z = t.position.z;
		t.position = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetY(this Transform t, float y)
	{
		var x = t.position.x;
		var z = t.position.z;
		t.position = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetZ(this Transform t, float z)
	{
		var x = t.position.x;
		var y = t.position.y;
		t.position = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalPosition(this Transform t, float x, float y, float z)
	{
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	/// <summary>
	/// Same pattern as the world setters, but on localPosition, so the value is relative to the
	/// parent.
	/// </summary>
	public static Transform SetLocalX(this Transform t, float x)
	{
		var y = t.localPosition.y;
		var z = t.localPosition.z;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalY(this Transform t, float y)
	{
		var x = t.localPosition.x;
		var z = t.localPosition.z;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalZ(this Transform t, float z)
	{
		var x = t.localPosition.x;
		var y = t.localPosition.y;
		t.localPosition = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
		return t;
	}

	public static Transform SetLocalScale(this Transform t, float xyz)
	{
		t.localScale = new Vector3(xyz, xyz, xyz);
		return t;
	}

	/// <summary>
	/// Object.Destroy only takes effect at the end of the frame, so each child is deactivated and
	/// detached first. Without the unparenting, childCount would never drop and this loop would not
	/// end.
	/// </summary>
	public static void DestroyChilds(this Transform t)
	{
		while (t.childCount > 0)
		{
			var child = t.GetChild(0);
			child.gameObject.SetActive(false);
			child.parent = null;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	public static void Reset(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		t.localRotation = Quaternion.identity;
	}

    public static void EnableKeyword(this Material m, string keyword)
    {
        // Going through a HashSet means a keyword that is already enabled is not added twice.
        var keywords = new HashSet<string>(m.shaderKeywords);
        keywords.Add(keyword);
        m.shaderKeywords = keywords.ToArray();
    }

    public static T GetRandom<T>(this IEnumerable<T> en)
    {
        return GetRandom(en.ToArray());
    }

    public static T GetRandom<T>(params T[] array)
    {
		return GetRandom((IList<T>)array);
    }

    public static T GetRandom<T>(this List<T> list)
    {
		return GetRandom((IList<T>)list);
	}

	public static T GetRandom<T>(this IList<T> list)
	{
		// An empty list fails the assertion; if execution continues past it, default(T) is
		// returned instead of indexing.
		Assertion.Check(list.Count() > 0);

		if (list.Count == 0)
			return default(T);

		// With int arguments Random.Range excludes the upper bound, so index falls in 0..Count-1.
		int index = UnityEngine.Random.Range(0, list.Count);

		return list[index];
	}

    public static T Next<T>(this T e) where T : struct, IConvertible
    {
        // Gives the next declared enum value and wraps from the last back to the first, e.g. for
        // values {A, B, C}, C.Next() gives A.
        T[] values = (T[])Enum.GetValues(e.GetType());
        int index = Array.IndexOf(values, e) + 1;
        return values[index%values.Length];
    }

    public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
    {
        if (first == null)
        {
            throw new ArgumentNullException("first");
        }
        if (second == null)
        {
            throw new ArgumentNullException("second");
        }
        if (resultSelector == null)
        {
            throw new ArgumentNullException("resultSelector");
        }
        // The checks stay in this non-iterator method so they throw at call time; inside the yield
        // iterator they would only run once enumeration starts.
        return CreateZipIterator<TFirst, TSecond, TResult>(first, second, resultSelector);
    }

    private static IEnumerable<TResult> CreateZipIterator<TFirst, TSecond, TResult>(IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> selector)
    {
        using (IEnumerator<TFirst> first_enumerator = first.GetEnumerator())
        {
            using (IEnumerator<TSecond> second_enumerator = second.GetEnumerator())
            {
                // Stops as soon as either sequence runs out, so the result is as long as the
                // shorter input. The using blocks dispose both enumerators.
                while (first_enumerator.MoveNext() && second_enumerator.MoveNext())
                {
                    yield return selector(first_enumerator.Current, second_enumerator.Current);
                }
            }
        }

        yield break;
    }
}
