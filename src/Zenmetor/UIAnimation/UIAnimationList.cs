/*
 * List of UIAnimation components with bulk operations. Play, ForcePlay, Stop, Pause, Resume and
 * Destroy forward to every non-null entry in index order, and the Clear variants empty the list
 * afterwards. GetLongest, PopulateFrom and IsPlaying query the list or fill it from a GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Ugly extension for List of Zenmetor.UIAnimation.UIAnimationList.UIAnimation. Makes it easier to Play() them for example.
	/// </summary>
	/// <remarks>
	/// Uses Zenmetor.UIAnimation.UIAnimation.UIAnimation
	/// </remarks>
	[Serializable]
	public class UIAnimationList : List<UIAnimation>
	{
		public UIAnimationList(int capacity) : base(capacity)
		{
		}

		public UIAnimationList(IEnumerable<UIAnimation> enumerable) : base(enumerable)
		{
		}

		public void Play()
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i] != null)
				{
					this[i].Play();
				}
			}
		}

		public void ForcePlay()
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i] != null)
				{
					this[i].ForcePlay();
				}
			}
		}

		public void Stop()
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i] != null)
				{
					this[i].Stop();
				}
			}
		}

		public void Pause()
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i] != null)
				{
					this[i].Pause();
				}
			}
		}

		public void Resume()
		{
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i] != null)
				{
					this[i].Resume();
				}
			}
		}

		public void Destroy()
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i] != null)
				{
					// Destroys only the animation component, not its GameObject.
					UnityEngine.GameObject.Destroy(this[i]);
				}
			}
		}

		public void StopAndClear()
		{
			this.Stop();
			this.Clear();
		}

		public void DestroyAndClear()
		{
			this.Destroy();
			this.Clear();
		}

		public UIAnimation GetLongest()
		{
			UIAnimation longest = null;
			for (int i = 0; i < this.Count; i++)
			{
				UIAnimation animation = this[i];
				if (animation != null)
				{
					// The first non-null entry is taken even if looped, and later entries replace
					// it only if they are not looped and have a longer totalDuration. For example,
					// [looped 5s, 2s, 3s] returns the looped 5s entry.
					if (longest == null || (!animation.looped && animation.totalDuration > longest.totalDuration))
					{
						longest = animation;
					}
				}
			}
			return longest;
		}

		public void PopulateFrom(GameObject gameObject)
		{
			PopulateFrom(gameObject, false, null);
		}

        public void PopulateFrom(GameObject gameObject, bool childs, Func<UIAnimation, bool> filter)
        {
			// With childs set, the object itself and its inactive children are included. Results
			// are appended to existing entries, not replacing them.
			UIAnimation[] arr = childs ? gameObject.GetComponentsInChildren<UIAnimation>(true) : gameObject.GetComponents<UIAnimation>();
            for (int i = 0; i < arr.Length; i++)
			{
				if (filter == null || filter(arr[i]))
				{
					this.Add(arr[i]);
				}
			}
        }

		public bool IsPlaying()
		{
			// A null match lets any entry count.
			return IsPlaying(null);
		}

		public bool IsPlaying(Func<UIAnimation, bool> match)
		{
			foreach (UIAnimation entry in this)
			{
				// Entries on GameObjects that are inactive in the hierarchy are ignored, whatever
				// their playing state.
				if(entry != null && entry.gameObject.activeInHierarchy)
				{
					if (match == null || match(entry))
					{
						if(entry.isPlaying)
						{
							return true;
						}
					}
				}
			}

			return false;
		}
	}
}
