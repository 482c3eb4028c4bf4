/// <summary>
/// Names network operations; IAPPurchase and TelbeToMail, for example, select timeouts from
/// Env.netflow.
/// </summary>
public enum OperationCode
{
	None,
	TelbeToInit,
	DCPUpdate,
	StatusCheck,
	ServerRequest,
	IAPPurchase,
	TelbeToAuthenticate,
	TelbeToCGSMessage,
	TelbeToLBPlayerEntry,
	TelbeToLBEntriesByRankRange,
	TelbeToABTesting,
	TelbeToMail,
	RequestFindOpponent,
	RequestDuplicate,
	NetworkConnection
}
