/*
 * Fades out the lights of the previous room over one second. Interpolate creates a helper
 * GameObject with this component. Init records the range of each light named "Global" or
 * containing "Real". Update lerps every recorded range down to zero and destroys the helper once
 * the timer passes zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RoomTransitionInterpolator : MonoBehaviour
	{
		private const float TRANSITION_LENGTH = 1.0f;
		private Room _prevRoom;
		private float _timeToFinishTransition;
		private Dictionary<Light, float> _lightsDitionary;

		public void Init(Room prev, Room current)
		{
			_prevRoom = prev;
			_timeToFinishTransition = TRANSITION_LENGTH;
			
			CollectLights();
		}

		public static void Interpolate(Room prev, Room current)
		{
			RoomTransitionInterpolator roomTransitionInterpolator = new GameObject().AddComponent<RoomTransitionInterpolator>();
			roomTransitionInterpolator.Init(prev, current);
		}

		void Update()
		{
			_timeToFinishTransition -= Time.deltaTime;
			// t runs from 1 to 0; with 0.25 s left, a range of 8 becomes 2. The clamp sets ranges
			// to exactly zero on the last frame.
			float t = _timeToFinishTransition / TRANSITION_LENGTH;
			if (t < 0)
			{
				Destroy(gameObject);
			}
			t = Mathf.Clamp01(t);
			
			foreach(KeyValuePair<Light, float> item in _lightsDitionary)
			{
				item.Key.range = Mathf.Lerp(0, item.Value, t);
			}
		}

		private void CollectLights()
		{
			Light[] lights = _prevRoom.GetComponentsInChildren<Light>(true);
			_lightsDitionary = new Dictionary<Light, float>();
			for (int i = 0; i < lights.Length; ++i)
			{
				if (lights[i].name == "Global" || lights[i].name.Contains("Real"))
				{
					// Dictionary.Add throws if the same light appears twice, but
					// GetComponentsInChildren returns each light only once.
					_lightsDitionary.Add(lights[i], lights[i].range);
				}
			}
		}
	}
}
