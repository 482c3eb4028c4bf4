/*
 * Declares a modal dialog content type with no members of its own.
 */
namespace Zenmetor.ContractKiller3 {
	public class PVPLogButton : ModalDialogContent {
	}
}
