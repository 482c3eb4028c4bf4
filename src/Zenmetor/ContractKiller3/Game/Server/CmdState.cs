/*
 * States of a server command; NotSent is another name for PendingForStart.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public enum CmdState
	{
		PendingForStart,
		NotSent = PendingForStart,
		SentAndWaitingForResponse,
		ReceivedResponse,
		Failed
	}
}
