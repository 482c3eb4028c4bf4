/*
 * Declares a HUD cheat menu with labels for the current room, set, quality, mission and netflow
 * queue, and holds an inert weapon instance.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class HUDCheatsMenu : CheatsMenu {
		private const string RESOURCE_PATH = "GUI/Cheats/Prefabs/HUDCheatsMenu";
		
		public LabelLocalization CurrentRoom;
		public LabelLocalization CurrentSet;
		public LabelLocalization CurrentQuality;
		public LabelLocalization CurrentMission;
		public LabelLocalization NetflowQueue;
		
		CheatsWeapon _weapon = new CheatsWeapon();
	}
}
