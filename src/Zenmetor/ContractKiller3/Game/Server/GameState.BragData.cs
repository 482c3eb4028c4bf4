/*
 * Stores an opponent id and a mail id as a pair; IsEmpty treats the pair as missing when either
 * one is null or empty.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class BragData
	{
		public string opponentId;
		public string mailId;

		public BragData()
		{
		}

		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(opponentId) || string.IsNullOrEmpty(mailId);
		}

		public void Reset()
		{
			opponentId = null;
			mailId = null;
		}
	}
}
