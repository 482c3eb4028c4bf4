/*
 * Spawns one of two effect prefabs under this object, chosen by graphics quality, and destroys
 * this object when the spawned effect raises OnFinish.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class QualityDependentVisualEffect : VisualEffect
	{
		public VisualEffect LowQualityVisualEffect;
		public VisualEffect HiQualityVisualEffect;
		public GraphicsQuality.Quality HiQualityThreshold;

		protected override void Awake()
		{
			GameObject newEffect = null;
			// When the threshold is better than the current quality, the low-quality effect is
			// chosen; otherwise the high-quality one is.
			if (Env.qualitySettings.Quality.IsBetterThanCurrent(HiQualityThreshold))
			{
				newEffect = Instantiate(LowQualityVisualEffect.gameObject) as GameObject;
			}
			else
			{
				newEffect = Instantiate(HiQualityVisualEffect.gameObject) as GameObject;
			}

			Utils.PlaceUnder(newEffect, transform);
			VisualEffect newVisualEffect = newEffect.GetComponent<VisualEffect>();
			newVisualEffect.OnFinish += () => { Destroy(gameObject); };
		}
	}
}
