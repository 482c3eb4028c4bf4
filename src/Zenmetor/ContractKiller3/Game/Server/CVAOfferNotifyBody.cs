/*
 * Serializable notification payload that carries only a list of offer id strings.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CVAOfferNotifyBody
	{
		public List<string> offersIds;
	}
}
