/*
 * Declares an empty modal dialog type that HUDCheatsMenu and MenuCheatsMenu derive from.
 */
using Zenmetor.Localization;
namespace Zenmetor.ContractKiller3 {
	public class CheatsMenu: ModalDialogContent {

	}
}
