/*
 * Throttles an action by real time: DoEvery returns true at most once per interval, and Reset
 * restarts the interval.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DoRarely
	{
		private float _lastTime = float.NegativeInfinity;

		public bool DoEvery(float seconds)
		{
			float now = Time.realtimeSinceStartup;
			if (now - _lastTime < seconds)
			{
				return false;
			}
			_lastTime = now;
			return true;
		}

		public void Reset()
		{
			_lastTime = Time.realtimeSinceStartup;
		}
	}
}
