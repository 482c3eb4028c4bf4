/*
 * Times network analytics events per event type using the real-time clock. Started stores a start
 * time, and Finished removes it, writes the elapsed seconds onto the EventData and logs that data.
 * Only one pending timing per type exists at once: a repeated Started logs an error and keeps the
 * first time. While disabled, every call does nothing and InProgress reports false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NetworkAnalytics {
	
	public static class Event {
		
		public enum Type {
			TelbeToInit,
			DCPUpdate,
			ServerRequest,
			StatusCheck,
			IAPPurchase
		}
		
		
		private static bool _enabled = true;
		private static Dictionary<Type, float> _eventStartTimes = new Dictionary<Type, float>();
		
		
		/// <summary>
		/// Disabling leaves pending start times in place, so a type started earlier is still
		/// pending after re-enabling.
		/// </summary>
		public static void SetEnabled(bool enabled) {
			_enabled = enabled;
			Logger.Info("enabled = {0}", _enabled);
		}
		
		public static void Started(Type eventType) {
			if (_enabled) {
				Logger.Info("{0} -> started", eventType);
				if (!_eventStartTimes.ContainsKey(eventType)) {
					_eventStartTimes.Add(eventType, GetTime());
				} else {
					Logger.Error("Started() was already called for the NetworkAnalytics.Event.Type = {0}", eventType);
				}
			}			
		}
		
		public static void Finished(EventData eventData) {
			if (_enabled) {
				Logger.Info("{0} -> finished", eventData.Type);
				if (_eventStartTimes.ContainsKey(eventData.Type)) {
					float startTime = _eventStartTimes[eventData.Type];
					// Removing the entry before logging lets the same type be started again right
					// away.
					_eventStartTimes.Remove(eventData.Type);
					eventData.SetTime(GetTime() - startTime);
					eventData.Log();
				} else {
					Logger.Error("Started() must be called before Finished() for the NetworkAnalytics.Event.Type = {0}", eventData.Type);
				}
			}
		}
		
		public static bool InProgress(Type eventType) {
			return _enabled && _eventStartTimes.ContainsKey(eventType);
		}
		
		
		public static void Finished(Type eventType) {
			Finished(new EventData(eventType));
		}
		
		private static float GetTime() {
			// Unscaled real time, so pauses or Time.timeScale changes do not shorten measured
			// durations.
			return Time.realtimeSinceStartup;
		}
		
		public class Logger: LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("NetworkAnalytics.Event");
			}
		}
	}
}
