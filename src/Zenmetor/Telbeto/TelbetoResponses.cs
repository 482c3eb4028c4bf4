/*
 * Defines the typed answers that Telbeto messages are completed with; TelbetoStatusResponse adds
 * nothing to the inherited status, so it fits requests whose only result is success or an error.
 */
using System.Collections.Generic;
using Telbeto.Common;

namespace zenmetor.Telbeto
{
	public class TelbetoStatusResponse : AbstractTelbetoResponseMessage
	{
	}

	public class CustomGameServerMessageResponse : AbstractTelbetoResponseMessage
	{
		public string payload { get; set; }

		public override string ToString()
		{
			return "CustomGameServerMessageResponse: payload: " + payload + ", " + StatusToString();
		}
	}

	public class GetLeaderboardEntriesResponse : AbstractTelbetoResponseMessage
	{
		public string leaderboardName { get; set; }
		/// <summary>
		/// Both list properties start empty, not null.
		/// </summary>
		public List<RankedLeaderboardEntry> entries { get; set; } = new List<RankedLeaderboardEntry>();
	}

	public class GetMailResponse : AbstractTelbetoResponseMessage
	{
		public int page { get; set; }
		public int totalPages { get; set; }
		public List<MailMessage> messages { get; set; } = new List<MailMessage>();
	}

}
