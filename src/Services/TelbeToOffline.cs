/*
 * Offline variant of the network service. Initialization and per-frame processing do nothing,
 * authentication reports success at once, and a CGS message returns null. All other members come
 * from TelbeTo unchanged.
 */
using System;
using Zenmetor.ContractKiller3;
using zenmetor.Telbeto;

namespace Services
{
	public class TelbeToOffline : TelbeTo
	{
		public TelbeToOffline() : base()
		{}

		public override void Initialize( string cgsServerCode, string gameCode, string edgeDistribtorUri ) {}

		public override void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
		}

		public override void Update() {}

		public override CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
		{
			return null;
		}
	}
}
