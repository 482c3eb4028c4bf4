/*
 * Fields Netflow fills per failure and hands to the network watchdog's ErrorDispatch.
 */
using Zenmetor.ContractKiller3;

namespace Services {	
	public class NetworkErrorDesc {
		public string					caption;
		public string					message;
		public string					errCode = string.Empty;
		public string 					printoutUI;
		public ErrorDialogType 			dialogType;
	}
}
