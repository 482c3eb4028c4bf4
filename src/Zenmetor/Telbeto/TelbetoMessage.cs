/*
 * Ties each request kind to its response type. The generic subclass makes an empty TResponse
 * through NewResponse and stores, by cast, the answer that Complete hands it, and each concrete
 * message only picks that type. Complete sets the response before the complete flag and only then
 * calls onComplete, so a callback sees both in their final state.
 */
using System;
using Telbeto.Common;

namespace zenmetor.Telbeto
{
	// A request in flight: the client sends it on its next Think, completes it with the server's answer
	// (or with TIMEOUT) and then calls back.
	public abstract class TelbetoMessage
	{
		internal Func<AbstractTelbetoResponseMessage> exchange;
		internal Action onComplete;
		internal float timeout;
		internal DateTime sentTime;
		internal bool canceled;

		public bool complete { get; private set; }

		public bool succeeded
		{
			// complete is checked first because response starts null and is only set by Complete;
			// any errorType other than NONE counts as a failure.
			get { return complete && Status.errorType == ErrorType.NONE; }
		}

		protected abstract AbstractTelbetoResponseMessage Status { get; }

		public void Cancel()
		{
			canceled = true;
		}

		public void Resend()
		{
			// Clearing both flags lets a finished or canceled message be queued again; the old
			// response stays until the next Complete replaces it.
			complete = false;
			canceled = false;
			Telbeto.Instance.Enqueue(this);
		}

		internal abstract AbstractTelbetoResponseMessage NewResponse();

		internal void Complete(AbstractTelbetoResponseMessage answer)
		{
			SetResponse(answer);
			complete = true;
			onComplete.InvokeEvent();
		}

		protected abstract void SetResponse(AbstractTelbetoResponseMessage answer);
	}

	public class TelbetoMessage<TResponse> : TelbetoMessage where TResponse : AbstractTelbetoResponseMessage, new()
	{
		public TResponse response;

		protected override AbstractTelbetoResponseMessage Status
		{
			get { return response; }
		}

		internal override AbstractTelbetoResponseMessage NewResponse()
		{
			return new TResponse();
		}

		protected override void SetResponse(AbstractTelbetoResponseMessage answer)
		{
			response = (TResponse)answer;
		}
	}

	public class CustomGameServerMessageMessage : TelbetoMessage<CustomGameServerMessageResponse> { }
	public class GetLeaderboardEntriesByRankRangeMessage : TelbetoMessage<GetLeaderboardEntriesByRankRangeResponse> { }
	public class GetLeaderboardEntriesMessage : TelbetoMessage<GetLeaderboardEntriesResponse> { }
	public class SetLeaderboardEntryMessage : TelbetoMessage<TelbetoStatusResponse> { }
	public class DeleteAllAttributesMessage : TelbetoMessage<TelbetoStatusResponse> { }
	public class GetMailMessage : TelbetoMessage<GetMailResponse> { }
	public class MarkMailAsReadMessage : TelbetoMessage<TelbetoStatusResponse> { }
}
