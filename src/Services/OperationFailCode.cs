/*
 * Lists the ways an operation can fail: timeouts, authentication, content pipeline, disk space,
 * server, Telbeto messaging and in-app purchase validation. None is the zero value.
 */
namespace Services
{
	public enum OperationFailCode
	{
		None,
		OperationTimeout,
		AuthenticationTimeout,
		AuthenticationFail,
		PlayerIsBanned,
		DCPFailed,
		DCPClientObsolete,
		DCPClientDeprecated,
		DCPConfigsFailed,
		DiskOutOfFreeSpace,
		ServerMaintenance,
		ServerThrottle,
		ServerChangedVersion,
		ServerResponseTimeout,
		ServerResponsedFail,
		ServerExchangeLost,
		TelbetoMessageError,
		TelbetoException,
		IAPProductsValidationFail,
		IAPTransactionFail,
		IAPPurchaseValidationFail,
		IAPPurchaseValidationReject
	}
}
