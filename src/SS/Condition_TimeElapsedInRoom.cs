/*
 * Succeeds once at least Seconds of game time have passed since Init recorded the start time.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace SS {
	public class Condition_TimeElapsedInRoom : Condition {
		public float Seconds = 0f;
		private float _roomEnteringTime;
		
		public override void Init() {
			base.Init();
			_roomEnteringTime = Time.time;
		}
		
		public override bool Succeeded() {
			return (Time.time - _roomEnteringTime) >= Seconds;
		}
	}
}
