/*
 * Login only starts a connection and stores its callback. The next Think after TelbetoClient
 * reports connected logs the device in and records the connection id, and IsLoggedIn holds only
 * while that same connection stays up. Each request method wraps a server call in a closure
 * through Send. Think runs that closure when logged in, or fails the request with TIMEOUT once its
 * timeout passes while logged out. Mail for the player is buffered from the MailSent event and
 * handed to registered callbacks on Think. InitTelbeto must set a non-empty edge distributor URI
 * before Login can succeed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Telbeto.Common;
using TelbetoServer;

namespace zenmetor.Telbeto
{
	// Client of the Telbeto backend. Requests are queued and exchanged with the server on Think,
	// where they complete and call back; the server is reached only through TelbetoGameServer.
	public class Telbeto
	{
		const float defaultTimeoutS = 10f;
		const double heartbeatIntervalS = 1.0;
		const int mailPageSize = 20;

		static Telbeto instance;

		public static Telbeto Instance
		{
			// Created on first access, so the MailSent subscription in the constructor is made
			// once.
			get { return instance ?? (instance = new Telbeto()); }
		}

		public LoginType loginType;
		public ErrorType loginError;
		public PlayerInfo playerInfo = new PlayerInfo();

		readonly TelbetoGameServer server = TelbetoGameServer.Instance;
		readonly List<TelbetoMessage> queue = new List<TelbetoMessage>();
		readonly List<MailMessageNotification> mailNotifications = new List<MailMessageNotification>();
		Action<MailMessageNotification> mailCallbacks;
		string gameCode;
		string edgeDistributorUri;
		Action<string, LogLevel, int> onLog;
		Action<Exception, List<StackFrame>> onException;
		Action<bool> loginCallback;
		/// <summary>
		/// -1 means no login. IsLoggedIn compares this with the client's current connectionId, so
		/// it matches only the connection on which Think completed the login.
		/// </summary>
		int loginConnectionId = -1;
		DateTime lastHeartbeat;

		Telbeto()
		{
			server.MailSent += mail =>
			{
				// Mail that arrives while logged out, or for another player, is dropped rather
				// than buffered.
				if (IsLoggedIn() && mail.toPlayerId == playerInfo.playerId)
					mailNotifications.Add(new MailMessageNotification { mailId = mail.id, subject = mail.subject });
			};
		}

		public void InitTelbeto(string gameCode, string gameSecret, Action<string, LogLevel, int> onLog, Action<DisconnectReason, string> onDisconnect,
			Action<Exception, List<StackFrame>> onException, string edgeDistributorUri, Dictionary<string, string> gameProperties, bool resetConnection)
		{
			this.gameCode = gameCode;
			this.edgeDistributorUri = edgeDistributorUri;
			this.onLog = onLog;
			this.onException = onException;
			// A reset drops any pending login callback and forgets the login, so the next Login
			// starts over; without a reset, the current connection is kept.
			if (resetConnection)
			{
				loginCallback = null;
				loginConnectionId = -1;
				TelbetoClient.Instance.Disconnect();
			}
		}

		bool IsLoggedIn()
		{
			return TelbetoClient.Instance.IsConnected() && loginConnectionId == TelbetoClient.Instance.connectionId;
		}

		public LoginState Login(Action<bool> callback)
		{
			// Returns without storing or calling the callback.
			if (IsLoggedIn())
				return LoginState.ALREADY_LOGGED_IN;
			// Fails at once; the callback is neither stored nor called.
			if (string.IsNullOrEmpty(edgeDistributorUri))
			{
				loginError = ErrorType.EMPTY_EDGELB_RESPONSE;
				Log(LogLevel.LOG_LEVEL_ERROR, "Login failed: no edge distributor");
				return LoginState.ERROR;
			}
			if (!TelbetoClient.Instance.IsConnected())
				TelbetoClient.Instance.Connect();
			// A second Login before Think replaces the stored callback, and the first is never
			// called.
			loginCallback = callback;
			return LoginState.LOGIN_IN_PROGRESS;
		}

		public void Disconnect()
		{
			// playerInfo is kept; IsLoggedIn turns false because the client is no longer
			// connected.
			loginType = LoginType.NONE;
			TelbetoClient.Instance.Disconnect();
		}

		public void Think()
		{
			// The login completes here, not in Login: the player id comes from server.Login with
			// the device identifier, and the nickname defaults to that id.
			if (TelbetoClient.Instance.IsConnected() && loginCallback != null)
			{
				// The callback is cleared before it is invoked, so each Login completes only once.
				Action<bool> callback = loginCallback;
				loginCallback = null;
				playerInfo = new PlayerInfo { playerId = server.Login(gameCode, UnityEngine.SystemInfo.deviceUniqueIdentifier) };
				playerInfo.nickName = playerInfo.playerId;
				loginType = LoginType.DEVICE;
				loginError = ErrorType.NONE;
				loginConnectionId = TelbetoClient.Instance.connectionId;
				Log(LogLevel.LOG_LEVEL_INFO, "Logged in as " + playerInfo.playerId);
				callback(true);
			}

			bool loggedIn = IsLoggedIn();
			DateTime now = DateTime.UtcNow;
			// Sends at most one heartbeat per second; lastHeartbeat starts at DateTime's default,
			// so the first Think after login sends one at once.
			if (loggedIn && (now - lastHeartbeat).TotalSeconds >= heartbeatIntervalS)
			{
				lastHeartbeat = now;
				TelbetoClient.Instance.Heartbeat(server.UtcNow);
			}

			// Loops over a copy so messages can be removed inside the loop; messages enqueued by
			// callbacks during this pass wait for the next Think.
			foreach (TelbetoMessage message in queue.ToArray())
			{
				if (message.canceled)
				{
					queue.Remove(message);
				}
				else if (loggedIn)
				{
					// While logged in, every pending message is exchanged now, whatever its age;
					// timeouts apply only while logged out.
					queue.Remove(message);
					message.Complete(Exchange(message));
				}
				else if ((now - message.sentTime).TotalSeconds >= message.timeout)
				{
					// With a 10 s timeout, a Think 9.9 s after sending keeps the message and one
					// at 10 s fails it.
					queue.Remove(message);
					message.Complete(Failure(message, ErrorType.TIMEOUT, "Telbeto message timed out"));
				}
			}

			// The buffer is copied and cleared before delivery, so a callback that triggers new
			// mail adds it for the next Think.
			if (loggedIn && mailNotifications.Count > 0)
			{
				MailMessageNotification[] notifications = mailNotifications.ToArray();
				mailNotifications.Clear();
				foreach (MailMessageNotification notification in notifications)
					mailCallbacks.InvokeEvent(notification);
			}
		}

		AbstractTelbetoResponseMessage Exchange(TelbetoMessage message)
		{
			try
			{
				// An exception in the closure is logged, passed to onException and turned into an
				// UNKNOWN_ERROR response, so the callback still runs.
				return message.exchange();
			}
			catch (Exception ex)
			{
				Log(LogLevel.LOG_LEVEL_ERROR, "Exchange failed: " + ex.Message);
				// GetFrames can return null, in which case an empty list is passed.
				onException.InvokeEvent(ex, (new StackTrace(ex, true).GetFrames() ?? new StackFrame[0]).ToList());
				return Failure(message, ErrorType.UNKNOWN_ERROR, ex.Message);
			}
		}

		static AbstractTelbetoResponseMessage Failure(TelbetoMessage message, ErrorType errorType, string description)
		{
			// NewResponse gives a response of the message's own type, so local failures reach
			// callers in the same form as server answers.
			AbstractTelbetoResponseMessage response = message.NewResponse();
			response.errorType = errorType;
			response.description = description;
			return response;
		}

		void Log(LogLevel level, string text)
		{
			onLog.InvokeEvent(text, level, 0);
		}

		internal void Enqueue(TelbetoMessage message)
		{
			// Enqueueing the same message again restarts its timeout without adding it twice.
			message.sentTime = DateTime.UtcNow;
			if (!queue.Contains(message))
				queue.Add(message);
		}

		T Send<T>(T message, Func<AbstractTelbetoResponseMessage> exchange, Action<T> callback, float timeout) where T : TelbetoMessage
		{
			message.exchange = exchange;
			// Zero or a negative timeout uses the 10 s default.
			message.timeout = timeout > 0 ? timeout : defaultTimeoutS;
			// The callback receives the message object itself, not the response.
			message.onComplete = () => callback.InvokeEvent(message);
			Enqueue(message);
			return message;
		}

		static ErrorType ToErrorType(string errorType)
		{
			ErrorType result;
			if (errorType == null)
				return ErrorType.NONE;
			// null means no error; an unrecognised name maps to UNKNOWN_ERROR.
			return Enum.TryParse(errorType, out result) ? result : ErrorType.UNKNOWN_ERROR;
		}

		static List<RankedLeaderboardEntry> ToRanked(string leaderboardName, List<ServerLeaderboardEntry> entries)
		{
			// Rank is copied from each server entry as given.
			return entries.Select(e => new RankedLeaderboardEntry
			{
				leaderboardName = leaderboardName,
				ownerId = e.ownerId,
				value = e.value,
				extraInfo = e.extraInfo,
				entryValueRank = e.rank
			}).ToList();
		}

		/// <summary>
		/// Closures read playerInfo when Think runs them, not when the request is made, so a
		/// request made before login uses the id set at login.
		/// </summary>
		public CustomGameServerMessageMessage CustomGameServerMessage(string body, string cgsServerCode, Action<CustomGameServerMessageMessage> callback, float timeout)
		{
			return Send(new CustomGameServerMessageMessage(), () =>
			{
				ServerAnswer answer = server.CustomGameServerMessage(playerInfo.playerId, cgsServerCode, body);
				return new CustomGameServerMessageResponse { errorType = ToErrorType(answer.errorType), description = answer.description ?? string.Empty, payload = answer.payload };
			}, callback, timeout);
		}

		public GetLeaderboardEntriesByRankRangeMessage GetLeaderboardEntriesByRankRange(string leaderboardName, long minRank, long maxRank, EntityType type,
			Action<GetLeaderboardEntriesByRankRangeMessage> callback, float timeout)
		{
			return Send(new GetLeaderboardEntriesByRankRangeMessage(), () =>
			{
				long total;
				List<ServerLeaderboardEntry> entries = server.GetLeaderboardEntriesByRankRange(leaderboardName, minRank, maxRank, out total);
				return new GetLeaderboardEntriesByRankRangeResponse { leaderboardName = leaderboardName, entries = ToRanked(leaderboardName, entries), totalEntries = total };
			}, callback, timeout);
		}

		public GetLeaderboardEntriesMessage GetLeaderboardEntries(string leaderboardName, List<string> ownerIds, EntityType type,
			Action<GetLeaderboardEntriesMessage> callback, float timeout)
		{
			return Send(new GetLeaderboardEntriesMessage(), () => new GetLeaderboardEntriesResponse
			{
				leaderboardName = leaderboardName,
				entries = ToRanked(leaderboardName, server.GetLeaderboardEntries(leaderboardName, ownerIds))
			}, callback, timeout);
		}

		public SetLeaderboardEntryMessage SetLeaderboardEntry(LeaderboardEntry entry, Action<SetLeaderboardEntryMessage> callback, float timeout = 0)
		{
			return Send(new SetLeaderboardEntryMessage(), () =>
			{
				// A missing extraInfo is replaced by the player's nickname at exchange time.
				server.SetLeaderboardEntry(entry.leaderboardName, entry.ownerId, entry.value, entry.extraInfo ?? playerInfo.nickName);
				return new TelbetoStatusResponse();
			}, callback, timeout);
		}

		public DeleteAllAttributesMessage DeleteAllAttributes(string playerId, Action<DeleteAllAttributesMessage> callback, float timeout = 0)
		{
			return Send(new DeleteAllAttributesMessage(), () =>
			{
				server.DeleteAllAttributes(playerId);
				return new TelbetoStatusResponse();
			}, callback, timeout);
		}

		public GetMailMessage GetMail(int page, bool readIncluded, List<string> tags, Action<GetMailMessage> callback, float timeout)
		{
			return Send(new GetMailMessage(), () =>
			{
				// Read mail is dropped unless readIncluded is set, and tags are matched against
				// the subject; a null or empty tag list applies no tag filter.
				List<ServerMail> mail = server.GetMail(playerInfo.playerId)
					.Where(m => (readIncluded || !m.isRead) && (tags == null || tags.Count == 0 || tags.Contains(m.subject))).ToList();
				// Pages are zero-based: 45 mails give totalPages 3, page 2 holds items 40 to 44,
				// and any later page is empty.
				return new GetMailResponse
				{
					page = page,
					totalPages = (mail.Count + mailPageSize - 1) / mailPageSize,
					messages = mail.Skip(page * mailPageSize).Take(mailPageSize).Select(m => new MailMessage
					{
						id = m.id,
						fromPlayerInfo = new PlayerInfo { playerId = m.fromPlayerId, nickName = m.fromNickName },
						subject = m.subject,
						body = m.body,
						createDate = m.createDate,
						isRead = m.isRead
					}).ToList()
				};
			}, callback, timeout);
		}

		public MarkMailAsReadMessage MarkMailAsRead(string mailId, Action<MarkMailAsReadMessage> callback, float timeout)
		{
			// A false result from the server becomes a NOT_FOUND status.
			return Send(new MarkMailAsReadMessage(), () => server.MarkMailAsRead(playerInfo.playerId, mailId)
				? new TelbetoStatusResponse()
				: new TelbetoStatusResponse { errorType = ErrorType.NOT_FOUND, description = "No mail " + mailId }, callback, timeout);
		}

		public void AddMailMessageCallback(Action<MailMessageNotification> callback)
		{
			// Delegates are combined, so a callback added twice is called twice, and each removal
			// takes out one copy.
			mailCallbacks += callback;
		}

		public void RemoveMailMessageCallback(Action<MailMessageNotification> callback)
		{
			mailCallbacks -= callback;
		}
	}
}
