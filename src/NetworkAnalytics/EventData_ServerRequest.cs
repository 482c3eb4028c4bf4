/*
 * Server-request event carrying a command string, which it reports as the analytics event name and
 * appends to the log text.
 */
using System;

namespace NetworkAnalytics {
	
	public class EventData_ServerRequest: EventData {
		
		private readonly string _cmd;
		
		
		public EventData_ServerRequest(string cmd): base(Event.Type.ServerRequest) {
			_cmd = cmd;
		}
		
		protected override string GetDataString() {
			return string.Format("{0}, cmd={1}", base.GetDataString(), _cmd);
		}
		
		protected override void UpdateData( ref string name, ref string st1, ref string st2, ref string st3, ref int? level, ref int? value) {
			// The base call runs first, so the command overrides whatever name the base sets.
			base.UpdateData( ref name, ref st1, ref st2, ref st3, ref level, ref value );
			name = _cmd;
		}
	}
}
