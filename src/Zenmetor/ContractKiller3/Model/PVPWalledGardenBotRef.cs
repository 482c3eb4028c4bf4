/*
 * Bot opponent stored as a MissionRef subclass with its own order, names, level and power.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PVPWalledGardenBotRef : MissionRef
	{
		public int order;
		public List<string> names;
		public int level;
		public int VP;
		public string room_set_id;
		public string unit_set_id;
		public int power;

		/// <summary>
		/// Empty, so MissionRef's lookups and checks never run for these bots.
		/// </summary>
		public override void Refresh()
		{
			
		}
	}
}
