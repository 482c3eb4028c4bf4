/*
 * Holds one event's type and duration in seconds, and reports it with categories "APP",
 * "NETWORK_OPP" and the type name, using whole milliseconds as the value. Subclasses adjust the
 * reported fields through UpdateData and extend the log text through GetDataString.
 */
using System;
using UnityEngine;

namespace NetworkAnalytics {
	
	public class EventData {
		
		private readonly Event.Type _eventType;
		private float _time;
		
		
		public EventData(Event.Type eventType) {
			_eventType = eventType;
		}

		
		public Event.Type Type {
			get {
				return _eventType;
			}
		}
		
		public int TimeMs {
			get {
				// The cast truncates, so 0.0125 s becomes 12 ms.
				return (int) (1000.0f * _time);
			}
		}		
		
		public void SetTime(float time) {
			_time = time;
		}
		
		public void Log() {
			string name = string.Empty;
			string st1 = "APP";
			string st2 = "NETWORK_OPP";
			string st3 = Type.ToString();
			int? level = null;
			int? value = TimeMs;
			// Runs before sending so overrides can replace any reported field.
			UpdateData( ref name, ref st1, ref st2, ref st3, ref level, ref value );
			// Without Env.gameAnalytics nothing is sent, yet the "logged" line is still written.
			if (Env.gameAnalytics != null) {
				Env.gameAnalytics.LogEvent(st1, st2, st3, name, value, level);
			}
			Logger.Info("{0} -> logged", this);
		}
		
		public override string ToString() {
			return string.Format("[EventData: {0}]", GetDataString());
		}
		
		
		protected virtual string GetDataString() {
			return string.Format("type={0}, time={1}", _eventType, _time);
		}
		
		protected virtual void UpdateData( ref string name, ref string st1, ref string st2, ref string st3, ref int? level, ref int? value) {
		}
		
		public class Logger: LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("NetworkAnalytics.EventData");
			}
		}
	}
}
