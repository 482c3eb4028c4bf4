/*
 * Dot that stores its marked state and shows it. The generic form switches between a Marked and an
 * Unmarked child object and skips either one if it is unassigned.
 */
using UnityEngine;

namespace NGUIControlsLibrary
{
	public abstract class ProgressDot : MonoBehaviour
	{
		public bool IsMarked { get; private set; }

		public void SetMarked(bool marked)
		{
			IsMarked = marked;
			Show(marked);
		}

		protected abstract void Show(bool marked);
	}

	public class ProgressDot<T> : ProgressDot where T : Component
	{
		public T Marked;
		public T Unmarked;

		protected override void Show(bool marked)
		{
			if (Marked != null)
				Marked.gameObject.SetActive(marked);
			if (Unmarked != null)
				Unmarked.gameObject.SetActive(!marked);
		}
	}
}
