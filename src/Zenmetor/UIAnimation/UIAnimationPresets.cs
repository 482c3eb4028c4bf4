/*
 * Extension methods that attach or reuse UIAnimation components with preset settings. They count a
 * label's number up to a value, type in new label text, slide a UISlider to a value, configure a
 * distortion blink, and start or stop a looping tutorial alpha blink. The count, text and slider
 * helpers use AddMissingComponent, so repeated calls reconfigure one component rather than
 * stacking new ones. They also set lod 1, so when UIAnimation.maximumLod is below 1 the animation
 * jumps straight to its end.
 */
using System;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
/// <summary>
/// Extension methods, that makes easier animating texts etc.
/// </summary>
public static class UIAnimationPresets
{
    public static void SetCountAndAnimate(this LabelLocalization label, float count)
    {
        // Whole values are shown as rounded integers and others with at most one decimal; for
        // example 12 gives "12" and 12.34 gives "12.3".
        bool isInteger = (Mathf.Ceil(count) == count);
        //animate coins!
        if (isInteger)
        {
            label.SetCountAndAnimate(count, (f) => Mathf.RoundToInt(f).ToString());
        }
        else
        {
            label.SetCountAndAnimate(count, (f) => f.ToString("0.#"));
        }
    }

    public static void SetCountAndAnimate(this LabelLocalization label, int count)
    {
        label.SetCountAndAnimate(count, 0);
    }

    public static void SetCountAndAnimate(this LabelLocalization label, int count, float delay)
    {
        label.SetCountAndAnimate(count, delay, f => Mathf.RoundToInt(f).ToString());
    }

    public static void SetCountAndAnimate(this LabelLocalization label, float count, Func<float, string> formatter)
    {
        label.SetCountAndAnimate(count, 0, formatter);
    }

    public static void SetCountAndAnimate(this LabelLocalization label, float count, float delay, Func<float, string> formatter)
    {
        label.SetCountAndAnimate(count, delay, 0.33f, formatter);
    }

    public static void SetCountAndAnimate(this LabelLocalization label, float count, float delay, float duration, Func<float, string> formatter)
    {
        var anim = label.gameObject.AddMissingComponent<UIAnimationCountText>();
        // The component is kept after finishing, so its to value survives for the next call.
        anim.destroyOnFinish = false;
        // The count starts from the previous target rather than the currently shown value, so
        // back-to-back calls chain from the last requested number.
        anim.from = anim.to;
        anim.to = count;
        anim.easingType = Interpolators.EasingType.SinusoidalOut;
        anim.formatter = formatter;
        anim.delayAfterStart = delay;
        anim.duration = duration;
        // The first two frames that have time left after delayBeforeStart are held at zero
        // progress, counted before delayAfterStart.
        anim.skipFramesAfterStart = 2;
        anim.lod = 1;

        // Play does nothing while this component is already playing, so a call mid-animation
        // changes from, to and formatter but does not restart the timer.
        anim.Play();
    }

    public static void SetTextAndAnimate(this LabelLocalization label, string text, float typingPart = 0.4f, float delay = 0f, float duration = 0.5f)
    {
        var anim = label.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>();
        // Stop applies the old animation's end frame before the new text is set, and lets the Play
        // below restart even if typing was still running.
        anim.Stop();
        label.nonLocalizedText = text;
        anim.Setup(typingPart, 0.2f, delay, duration, Interpolators.EasingType.Linear);
        anim.lod = 1;
        anim.skipFramesAfterStart = 2;
        anim.Play();
    }

	public static void SetValueAndAnimate(this UISlider slider, float value)
	{
		slider.SetValueAndAnimate(value, 0, 0.33f);
	}

	public static void SetValueAndAnimate(this UISlider slider, float value, float delay, float duration)
	{
		var anim = slider.gameObject.AddMissingComponent<UIAnimationCustomFieldFloat>();
		anim.destroyOnFinish = false;
		// Starts from the slider's current value, unlike the count preset, which starts from its
		// last target.
		anim.from = slider.value;
		anim.to = value;
		anim.component = slider;
		anim.field = "value";
		anim.easingType = Interpolators.EasingType.SinusoidalOut;
		anim.duration = duration;
		anim.delayAfterStart = delay;
		anim.skipFramesAfterStart = 2;
		anim.lod = 1;

		anim.Play();
	}

    /// <summary>
    /// Only configures the animation and returns it; the caller must play it.
    /// </summary>
    public static UIAnimationShaderDistortionTextureLabel SetupPresetSmallBlink(this UIAnimationShaderDistortionTextureLabel anim)
    {
        // Resources.Load returns null for a missing path, and the cast gives null for a
        // non-texture, leaving distortionTexture null.
        anim.distortionTexture = Resources.Load("GUI/Common/Textures/DistortionRampHome") as Texture2D;
        anim.textureProjection = new Vector2(1f, 1f);
        anim.textureRotation = 90;
        anim.distortionFactor = new Vector2(0.06f, 0);
        anim.textureShiftFactor = 1;
        anim.textureMoveDirection = new Vector2(1f, 0);
        anim.delayAfterStart = 0f;
        anim.duration = 0.3f;
        anim.delayBeforeStart = 0.3f;
        anim.destroyOnFinish = false;
        anim.easingType = Interpolators.EasingType.Linear;
        return anim;
    }

    static UIAnimation GetBlinkingAnimationOrCreate(UIWidget widget)
    {
        var animations = widget.gameObject.GetComponents<UIAnimation>();
        // The blink is found by its id, so these helpers create at most one per GameObject.
        var found = Array.Find(animations, (a) => a.id == "tutorial_blink");
        if (found == null)
        {
	        var anim = widget.gameObject.AddComponent<UIAnimationAlpha>();
	        anim.id = "tutorial_blink";
	        anim.multiplyOriginal = true;
	        anim.from = 1f;
	        anim.to = 0.4f;
	        anim.duration = 0.5f;
	        // loopsCount stays at its default of -1, so the blink repeats until stopped. With
	        // pingPong, each 0.5 s loop fades to 0.4 and back.
	        anim.looped = true;
	        anim.pingPong = true;
	        anim.easingType = Interpolators.EasingType.SinusoidalInOut;
	        return anim;
        }
        return found;
    }

    public static void StartTutorialBlinking(this UIWidget widget)
    {
        // The GameObject is activated first, because components on an inactive object do not
        // update.
        widget.gameObject.SetActive(true);
        var anim = GetBlinkingAnimationOrCreate(widget);
        anim.Play();
    }

    public static void StopTutorialBlinking(this UIWidget widget)
    {
        // May create the blink component only to stop it; Stop on an animation that is not playing
        // returns without effect.
        var anim = GetBlinkingAnimationOrCreate(widget);
        anim.Stop();
    }
}
}
