/*
 * Settings components for post effects, and a lookup of the settings an effect type uses. Each
 * effect class derives from PostEffect<TSettings>. GetSettings climbs an effect type's base types
 * to that generic base and fetches the TSettings component from the configuration's own
 * GameObject. Settings subclasses copy their fields onto another instance through Clone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PostEffectSettings : MonoBehaviour
{
	public virtual void Clone(PostEffectSettings target)
	{
		target.enabled = enabled;
	}
}

public class BloomPostEffectSettings : PostEffectSettings
{
	public enum BlurQuality
	{
		Simple,
		Full,
	}

	public enum BloomSize
	{
		Small,
		Large,
	}

	public float blackThreshold;
	public float blurSpread;
	public float intensity;
	public Vector4 saturation;
	public BlurQuality blurQuality = BlurQuality.Full;
	public BloomSize bloomSize = BloomSize.Large;

	public override void Clone(PostEffectSettings target)
	{
		base.Clone(target);
		// target must be a BloomPostEffectSettings, because the as cast yields null for any other
		// type.
		var bloom = target as BloomPostEffectSettings;
		bloom.blackThreshold = blackThreshold;
		bloom.blurSpread = blurSpread;
		bloom.intensity = intensity;
		bloom.saturation = saturation;
		bloom.blurQuality = blurQuality;
		bloom.bloomSize = bloomSize;
	}
}

public class ChromaticAberrationPostEffectSettings : PostEffectSettings
{
	public float aberration;

	public override void Clone(PostEffectSettings target)
	{
		base.Clone(target);
		(target as ChromaticAberrationPostEffectSettings).aberration = aberration;
	}
}

public abstract class PostEffect<TSettings> where TSettings : PostEffectSettings
{
}

public class BloomPostEffect : PostEffect<BloomPostEffectSettings>
{
}

public class ChromaticAberrationPostEffect : PostEffect<ChromaticAberrationPostEffectSettings>
{
}

public class PostProcessConfiguration : MonoBehaviour
{
	public PostEffectSettings GetSettings(Type effectType)
	{
		for (var type = effectType; type != null; type = type.BaseType)
		{
			// For typeof(BloomPostEffect) the walk reaches PostEffect<BloomPostEffectSettings> at
			// the first base type and returns the BloomPostEffectSettings component.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PostEffect<>))
			{
				return GetComponent(type.GetGenericArguments()[0]) as PostEffectSettings;
			}
		}
		// Types that do not derive from PostEffect<> get null.
		return null;
	}
}

public class PostProcessManager : MonoBehaviour
{
	private readonly List<Camera> _cameras = new List<Camera>();

	public PostProcessConfiguration CurrentConfiguration { get; set; }

	public void AttachCameraToPostProcess(Camera camera)
	{
		// Null cameras and repeats are ignored, so each camera is listed once.
		if (camera != null && !_cameras.Contains(camera))
		{
			_cameras.Add(camera);
		}
	}
}
