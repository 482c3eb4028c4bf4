using System;
using System.Threading;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Blocks the main thread in every Update to cap the frame rate; a TargetFPS of 10 sleeps 100
	/// ms.
	/// </summary>
	public class LowFPS : MonoBehaviour
	{
		public float TargetFPS = 10;

		void Start()
		{
			// Values below 1 throw at start.
			if (TargetFPS < 1)
			{
				throw new ArgumentOutOfRangeException("TargetFPS must be greater than 1.0f");
			}
		}

		void Update()
		{
			Thread.Sleep((int) (1000 / TargetFPS));
		}
	}
}
