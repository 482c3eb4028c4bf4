/*
 * Extension methods on MonoBehaviour that find UIAnimation components on the component's
 * GameObject, or also in its children, and play, stop, look up or visit them. A Material helper
 * swaps shader keywords. The children variants do not pass the inactive flag, so they include the
 * object itself but skip inactive children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Extension methods, that makes easier and shorter calling some of UIAnimations methods. Import it to your class via 'using Zenmetor.UIAnimation;'
	/// </summary>
	/// <remarks>
	/// Usage example: someMonoBehaviour.PlayAllUIAnimations();
	/// </remarks>
    public static class UIAnimationUtil
    {
        public static void PlayAllUIAnimations(this MonoBehaviour component)
        {
            UIAnimation[] animations = component.gameObject.GetComponents<UIAnimation>();
            foreach (var animation in animations)
            {
                animation.Play();
            }
        }

        /// <summary>
        /// Returns the first match in component order, or null when none has this id.
        /// </summary>
        public static UIAnimation GetUIAnimationById(this MonoBehaviour component, string id)
        {
            UIAnimation[] animations = component.gameObject.GetComponents<UIAnimation>();
            foreach (var animation in animations)
            {
                if (animation.id == id)
                {
                    return animation;
                }
            }
            return null;
        }

		/// <summary>
		/// Passes every animation with this id to action, not just the first, searching only the
		/// object itself.
		/// </summary>
		public static void GetAllUIAnimationsById(this MonoBehaviour component, string id, Action<UIAnimation> action)
		{
		    UIAnimation[] animations = component.gameObject.GetComponents<UIAnimation>();
		    foreach (var animation in animations)
		    {
			    if (animation.id == id)
			    {
				    action(animation);
			    }
		    }

		}

        public static void StopAllUIAnimations(this MonoBehaviour component)
        {
            UIAnimation[] animations = component.gameObject.GetComponents<UIAnimation>();
            foreach (var animation in animations)
            {
                animation.Stop();
            }
        }

        public static void PlayAllUIAnimationsInChildren(this MonoBehaviour component)
        {
            UIAnimation[] animations = component.gameObject.GetComponentsInChildren<UIAnimation>();
            foreach (var animation in animations)
            {
                animation.Play();
            }
        }

        public static void StopAllUIAnimationsInChildren(this MonoBehaviour component)
        {
            UIAnimation[] animations = component.gameObject.GetComponentsInChildren<UIAnimation>();
            foreach (var animation in animations)
            {
                animation.Stop();
            }
        }

		/// <summary>
		/// Visits the object's own animations and those of its active children.
		/// </summary>
		public static void ForEachUIAnimation(this MonoBehaviour component, Action<UIAnimation> action)
		{
			UIAnimation[] animations = component.gameObject.GetComponentsInChildren<UIAnimation>();
			foreach (var animation in animations)
			{
				action(animation);
			}
		}

        public static void ToggleKeyword(this Material m, string turnOnKeyword, string turnOffKeyword)        
        {
            try
            {
                // The keywords become a set, which drops duplicates and may reorder them. The off
                // keyword is removed before the on keyword is added, so if both name the same
                // keyword it ends up on.
                HashSet<string> values = new HashSet<string>(m.shaderKeywords);
                values.Remove(turnOffKeyword);
                values.Add(turnOnKeyword);
                m.shaderKeywords = values.ToArray();
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so callers carry on.
                ADebug.LogError("DDD: UIAnimationUtil.ToggleKeyword error -> " + ex);
            }
        }
    }
}
