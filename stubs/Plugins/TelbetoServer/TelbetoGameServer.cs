// Stand-in for the maker's Telbeto game backend (log-in, leaderboards, attributes, mail and the
// game's custom game server), kept in process. The Telbeto client in src reaches it only through this class.
// Like the billing stand-in, it validates no purchase (IAPValidate) unless a test has approved the product.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace TelbetoServer
{
	public class ServerAnswer
	{
		public string errorType;
		public string description = string.Empty;
		public string payload;

		public static ServerAnswer Error(string errorType, string description)
		{
			return new ServerAnswer { errorType = errorType, description = description };
		}
	}

	public class ServerLeaderboardEntry
	{
		public string ownerId;
		public long value;
		public long rank;
		public string extraInfo;
	}

	public class ServerMail
	{
		public string id;
		public string fromPlayerId;
		public string fromNickName;
		public string toPlayerId;
		public string subject;
		public string body;
		public DateTime createDate;
		public bool isRead;
	}

	public class TelbetoGameServer
	{
		public static TelbetoGameServer Instance = new TelbetoGameServer();

		// Replaces the built-in answers to custom game server messages: (playerId, request body) -> answer.
		public Func<string, string, ServerAnswer> cgsHandler;
		public event Action<ServerMail> MailSent;
		public readonly HashSet<string> approvedProducts = new HashSet<string>();

		readonly Dictionary<string, string> players = new Dictionary<string, string>();
		readonly Dictionary<string, Dictionary<string, ServerLeaderboardEntry>> leaderboards = new Dictionary<string, Dictionary<string, ServerLeaderboardEntry>>();
		readonly Dictionary<string, Dictionary<string, string>> attributes = new Dictionary<string, Dictionary<string, string>>();
		readonly List<ServerMail> mail = new List<ServerMail>();

		public DateTime UtcNow { get { return DateTime.UtcNow; } }

		public string Login(string gameCode, string deviceId)
		{
			string playerId;
			if (!players.TryGetValue(deviceId, out playerId))
			{
				playerId = "player-" + (players.Count + 1);
				players[deviceId] = playerId;
			}
			return playerId;
		}

		public void SetLeaderboardEntry(string leaderboard, string ownerId, long value, string extraInfo)
		{
			Dictionary<string, ServerLeaderboardEntry> board;
			if (!leaderboards.TryGetValue(leaderboard, out board))
				leaderboards[leaderboard] = board = new Dictionary<string, ServerLeaderboardEntry>();
			board[ownerId] = new ServerLeaderboardEntry { ownerId = ownerId, value = value, extraInfo = extraInfo };
		}

		List<ServerLeaderboardEntry> Ranked(string leaderboard)
		{
			Dictionary<string, ServerLeaderboardEntry> board;
			if (!leaderboards.TryGetValue(leaderboard, out board))
				return new List<ServerLeaderboardEntry>();
			var ranked = board.Values.OrderByDescending(e => e.value).ToList();
			for (int i = 0; i < ranked.Count; i++)
				ranked[i].rank = i + 1;
			return ranked;
		}

		public List<ServerLeaderboardEntry> GetLeaderboardEntriesByRankRange(string leaderboard, long minRank, long maxRank, out long totalEntries)
		{
			var ranked = Ranked(leaderboard);
			totalEntries = ranked.Count;
			return ranked.Where(e => e.rank >= minRank && e.rank <= maxRank).ToList();
		}

		public List<ServerLeaderboardEntry> GetLeaderboardEntries(string leaderboard, List<string> ownerIds)
		{
			return Ranked(leaderboard).Where(e => ownerIds.Contains(e.ownerId)).ToList();
		}

		public void DeleteAllAttributes(string playerId)
		{
			attributes.Remove(playerId);
		}

		public List<ServerMail> GetMail(string playerId)
		{
			return mail.Where(m => m.toPlayerId == playerId).ToList();
		}

		public bool MarkMailAsRead(string playerId, string mailId)
		{
			ServerMail m = mail.FirstOrDefault(x => x.id == mailId && x.toPlayerId == playerId);
			if (m == null)
				return false;
			m.isRead = true;
			return true;
		}

		public ServerAnswer CustomGameServerMessage(string playerId, string cgsServerCode, string body)
		{
			if (cgsHandler != null)
				return cgsHandler(playerId, body);

			JsonNode request = JsonNode.Parse(body);
			JsonNode parameters = request["parameters"];
			string now = UtcNow.ToString("o");
			var answer = new JsonObject
			{
				["result"] = "OK",
				["serverTime"] = now,
				["lastLeaderboardSync"] = now,
				["activeLeaderboards"] = new JsonArray(),
			};
			switch ((string)request["command"])
			{
				case "load":
				case "startSession":
					// a new player: the client's versioning turns a state of unknown version into its initial state
					answer["data"] = new JsonObject { ["version"] = null };
					answer["buildTag"] = "telbeto-stand-in";
					break;
				case "finishMission":
					answer["win"] = (bool?)parameters?["result"]?["win"] ?? false;
					answer["dropped_store_items"] = new JsonArray();
					break;
				case "finishDuel":
					answer["reward"] = new JsonObject { ["Win"] = (bool?)parameters?["result"]?["win"] ?? false };
					answer["dropped_store_items"] = new JsonArray();
					break;
				case "buyAndOpenMysteryBox":
					answer["droppedItems"] = new JsonArray();
					break;
				case "cheatFindOpponents":
					answer["opponents"] = new JsonArray();
					break;
				case "verifyVIPEventRewards":
					answer["verifiedRewardIds"] = parameters?["rewardIds"]?.DeepClone() ?? new JsonArray();
					break;
				case "markMailMessagesAsRead":
					foreach (JsonNode id in parameters?["idContainer"]?["ids"]?.AsArray() ?? new JsonArray())
						MarkMailAsRead(playerId, (string)id);
					break;
				case "IAPValidate":
					if (!approvedProducts.Contains((string)parameters?["productId"]))
						return ServerAnswer.Error("NOT_VALID", "Receipt not valid");
					answer["shouldFinalize"] = true;
					break;
			}
			return new ServerAnswer { payload = answer.ToJsonString() };
		}
	}
}
