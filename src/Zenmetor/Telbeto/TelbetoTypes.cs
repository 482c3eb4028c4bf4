/*
 * Holds plain data types for Telbeto: player identity, leaderboard entries with and without a
 * rank, and mail messages with their short notifications. Behaviour is limited to ToString
 * overrides, which format fields as indented text.
 */
using System;

namespace zenmetor.Telbeto
{
	public class PlayerInfo
	{
		public string playerId { get; set; }
		public string nickName { get; set; }

		public override string ToString()
		{
			return "    playerId: " + playerId + "\n    nickName: " + nickName;
		}
	}

	public class LeaderboardEntry
	{
		/// <summary>
		/// Declaring the three-argument constructor removes the implicit one, so this empty
		/// constructor is what still allows new LeaderboardEntry() and filling it through the
		/// setters.
		/// </summary>
		public LeaderboardEntry()
		{
		}

		public LeaderboardEntry(string leaderboardName, string ownerId, long value)
		{
			this.leaderboardName = leaderboardName;
			this.ownerId = ownerId;
			this.value = value;
		}

		public string leaderboardName { get; set; }
		public string ownerId { get; set; }
		public long value { get; set; }
		public string extraInfo { get; set; }
	}

	public class RankedLeaderboardEntry : LeaderboardEntry
	{
		public long entryValueRank { get; set; }

		public override string ToString()
		{
			return "    " + entryValueRank + ". " + ownerId + " (" + extraInfo + "): " + value;
		}
	}

	public class MailMessage
	{
		public string id { get; set; }
		public PlayerInfo fromPlayerInfo { get; set; }
		public string subject { get; set; }
		public string body { get; set; }
		public DateTime createDate { get; set; }
		public bool isRead { get; set; }
	}

	public class MailMessageNotification
	{
		public string mailId { get; set; }
		public string subject { get; set; }
	}
}
