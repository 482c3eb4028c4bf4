/*
 * Builds a centered row of dots from DotPrefab and marks a leading run of them. Create replaces
 * any earlier dots and leaves none marked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	public class ProgressDotsControl : MonoBehaviour
	{
		public ProgressDot DotPrefab;
		public float Offset = 20f;
		public List<ProgressDot> Dots = new List<ProgressDot>();

		public void Create(int count)
		{
			foreach (var dot in Dots)
			{
				if (dot != null)
					Destroy(dot.gameObject);
			}
			Dots.Clear();
			if (DotPrefab == null)
				return;

			for (int i = 0; i < count; i++)
			{
				var go = (GameObject)Instantiate(DotPrefab.gameObject);
				go.SetActive(true);
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				// Centers the row on x = 0: with count 3 and Offset 20, the dots sit at -20, 0 and
				// 20.
				go.transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * Offset, 0f, 0f);
				Dots.Add(go.GetComponent<ProgressDot>());
			}
			Mark(-1);
		}

		// marks the dots up to and including index
		public void Mark(int index)
		{
			for (int i = 0; i < Dots.Count; i++)
				Dots[i].SetMarked(i <= index);
		}

		public void UpdateForProgress(float progress)
		{
			// Maps 0..1 onto the dot indices: with 5 dots, progress 0.5 marks indices 0 to 2, and
			// progress 0 still marks the first dot.
			Mark(Mathf.RoundToInt(Mathf.Clamp01(progress) * (Dots.Count - 1)));
		}
	}
}
