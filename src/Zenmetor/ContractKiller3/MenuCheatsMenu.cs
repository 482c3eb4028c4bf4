/*
 * Declares a menu cheat dialog type that adds nothing to its base.
 */
using Zenmetor.Localization;
using UnityEngine;
namespace Zenmetor.ContractKiller3 {
	public class MenuCheatsMenu : CheatsMenu {
	}
}
