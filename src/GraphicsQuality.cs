/*
 * Holds a table of quality presets indexed by the Quality enum and exposes the preset for the
 * selected level.
 */
using System;
using UnityEngine;

public class GraphicsQuality : MonoBehaviour
{
	public enum Quality
	{
		Low,
		Medium,
		High,
	}

	public enum ShadowQuality
	{
		None,
		Blobs,
		Size512,
		Size1024,
		Size2048,
	}

	public enum PostProcessQuality
	{
		None,
		Simple,
		Fantastic,
	}

	public enum LvlLensFlareFx
	{
		NoLensFlareFx,
		MinLensFlareFx,
		MaxLensFlareFx,
	}

	[Serializable]
	public class QualityParameters
	{
		public PostProcessQuality postFX;
		public ShadowQuality shadowType;
		public LvlLensFlareFx lensFlareFX;
		public int shadersLod = 600;
		public int uiAnimationsLod = 3;
		public int campaignMapLod = 600;
		public bool bloodEffect = true;
		public bool complexWater = true;
		public bool uiMenuCache = true;
		public bool simplifiedExplosions;
		public int simultaneousExplosionsCount = 3;
		public bool simplifiedAICollision;
		public bool disableRuntimeAnalytics;
		public float envHitEffectPlayProbability = 1f;
		public bool removeAlphaObjectsFromLevel;
	}

	public Quality quality = Quality.High;
	public QualityParameters[] parameters = new QualityParameters[0];

	private QualityParameters _defaultParameters;

	public QualityParameters currentQuality
	{
		get
		{
			// The enum's ordinal is the index: Low 0, Medium 1, High 2. A short or null array or a
			// null entry falls back to one lazily created default preset, and that same instance
			// is reused for every later miss.
			int index = (int)quality;
			if (parameters != null && index < parameters.Length && parameters[index] != null)
			{
				return parameters[index];
			}
			return _defaultParameters ?? (_defaultParameters = new QualityParameters());
		}
	}

	/// <summary>
	/// True when the threshold ranks above the current level: with Medium current, High gives true,
	/// while High against High gives false.
	/// </summary>
	public bool IsBetterThanCurrent(Quality threshold)
	{
		return threshold > quality;
	}
}

public static class PostFX
{
	public const GraphicsQuality.PostProcessQuality Disabled = GraphicsQuality.PostProcessQuality.None;
}
