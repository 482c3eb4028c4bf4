/*
 * Shows a list of GameObjects one at a time, each held for its framesToShow share of the total
 * count. OnPlay sums the counts and hides every object, OnUpdate maps the factor to a frame number
 * and activates the matching object, and OnStop hides them all.
 */
using UnityEngine;
using System;
using System.Linq;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Frame By Frame")]
	public class UIAnimationFrameByFrame : UIAnimation
	{
		[Serializable]
		public class Frame
		{
			public GameObject gameObject;
			public int framesToShow = 1;
		}

		public Frame[] frames;

		private int _currentFrame;
		private int _totalFrames;

		protected override void OnPlay ()
		{
			_totalFrames = frames.Select(f => f.framesToShow).Sum();
			Array.ForEach(frames, (f) => { f.gameObject.SetActive(false); });
			// -1 matches no frame, so the first update always switches, and ToggleFrame ignores
			// it.
			_currentFrame = -1;
		}

		protected override void OnUpdate (float factor)
		{
			// With counts 1, 2, 1 (total 4), factor 0 gives 1 and selects index 0, and factor 1
			// gives 4 and selects index 2.
			int frame = Mathf.RoundToInt(Mathf.Lerp(1, _totalFrames, factor));
			for (int i = 0; i < frames.Length; i++)
			{
				frame -= frames[i].framesToShow;
				if (frame <= 0)
				{
					if (_currentFrame != i)
					{
						ToggleFrame(_currentFrame, false);
						ToggleFrame(i, true);
						_currentFrame = i;
					}
					break;
				}
			}
		}

		private void ToggleFrame(int i, bool toggle)
		{
			if(i >= 0 && i < frames.Length)
			{
				frames[i].gameObject.SetActive(toggle);
			}
		}

		protected override void OnStop()
		{
			Array.ForEach(frames, (f) => { f.gameObject.SetActive(false); });
		}
	}
}
