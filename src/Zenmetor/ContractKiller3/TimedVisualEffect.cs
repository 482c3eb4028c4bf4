/*
 * Destroys its object LifeTime seconds after Start; the base OnDestroy then raises OnFinish.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TimedVisualEffect : VisualEffect
	{
		public float LifeTime;

		protected override void Start()
		{
			Destroy(gameObject, LifeTime);
		}
	}
}
