/*
 * Serializable notification payload that carries only the list of mission id strings marked for
 * double rewards.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CVAOfferDoubleRewardNotifyBody
	{
		public List<string> doubleRewardsMissionIds;
	}
}
