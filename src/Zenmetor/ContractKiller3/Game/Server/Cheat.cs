/*
 * Plain data for a cheat request: amounts to add or set, item ids to grant, purchase or finish,
 * and flags for resets.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cheat
	{
		public int addSC;
		public int addHC;
		public int addTC;
		public int addTCSupply;
		public int addExp;
		public int setAP;
		public int setPvpWinPoints;
		public int setLoseStreak;
		public string purchaseIAP;
		public string addCountableItem;
		public string finishMission;
		public bool deleteSave;
		public bool clearEnergy;
		public bool clearCurrency;
		public bool resetLoseStreak;
		public bool resetConsumables;
		public bool resetUpgrades;
		public bool prepareDroneTutorial;
	}
}
