/*
 * Describes a failed operation and drives the authentication flow. OperationError combines the
 * operation, fail and error codes into a numeric path. It formats a colour-tagged report, and
 * GetPrintout strips the tags for plain text. Authentication runs an AuthenticationAttempt inside
 * an action sequence and counts each attempt. On failure it waits and retries until the attempt
 * limit, then invokes the success or failure callback and finishes. AuthenticationAttempt asks
 * Env.telbeto to authenticate within the netflow timeout and, on success, hands the player id to
 * several wrappers.
 */
namespace Services
{
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using zenmetor.Telbeto;

public class OperationError
{
    public OperationCode oppCode;
    public OperationFailCode failCode;
    public OperationErrorCode errCode;
    public zenmetor.Telbeto.ErrorType telbetoErrCode = ErrorType.NON_UNIQUE;
    public bool localizedMessage;
    public string message;
    public string printout;
    public string source;
    public bool canBeRetried = true;

    public OperationError()
    {}

    public string GetErrorPath()
    {
        // errCode takes priority when it is non-zero. Otherwise telbetoErrCode is used unless it
        // is NON_UNIQUE, and failing both the NO_ERROR value is used.
        int e = (int)errCode != 0
            ? (int)errCode
            : telbetoErrCode != ErrorType.NON_UNIQUE
                ? (int)telbetoErrCode
                : (int)OperationErrorCode.NO_ERROR;

        // Path = U * 10000 + O * 100 + E
        //    E: error code
        //    O: operation failed code
        //    U: operation code
        int path = (int)failCode * 100 + (int)oppCode * 10000;
        // Example: oppCode 3, failCode 2 and error 15 give 30000 + 200 + 15 = 30215. The three
        // parts stay separate only while the error is below 100 and failCode is below 100.
        path += e;

        return path.ToString();
    }

    public string GetPrintoutForUI()
    {
        var str = "\n";

        // The bracketed hex values are colour tags; GetPrintout removes exactly these three.
        str += "[FF0000]ISSUE[FFFFFF]\n";
        // The server time line is added only when Env.playTime is set, although the value shown
        // comes from Env.serverTime.
        if (Env.playTime != null)
            str += "[00FF00]SrvTime: [FFFFFF]" + Env.serverTime.UtcNow + "\n";

        str += "[00FF00]Code: [FFFFFF]" + GetErrorPath() + "\n";
        str += "[00FF00]OppCode: [FFFFFF]" + oppCode.ToString() + "\n";
        str += "[00FF00]FailCode: [FFFFFF]" + failCode.ToString() + "\n";

        if (errCode != 0)
            str += "[00FF00]ErrCode: [FFFFFF]" + errCode.ToString() + "\n";

        if (telbetoErrCode != ErrorType.NON_UNIQUE)
            str += "[00FF00]TelbetoErrCode: [FFFFFF]" + telbetoErrCode.ToString() + "\n";

        // The source is left out for IAPPurchase errors even when it is present.
        if (oppCode != OperationCode.IAPPurchase && !string.IsNullOrEmpty(source))
            str += "[00FF00]Source: [FFFFFF]" + source.ToString() + "\n";

        if (!string.IsNullOrEmpty(message))
            str += "[00FF00]Message: [FFFFFF]" + message.ToString() + "\n";

        if (!string.IsNullOrEmpty(printout))
            str += "\n[FF0000]ATTACHED PRINTOUT[FFFFFF]\n" + printout.ToString() + "\n";
        
        // Every occurrence of the configs URL for Env.props is replaced with "baseUrl//"
        // throughout the report, including the attached printout.
        str = str.Replace(EndPointData.GetConfigsUrl(Env.props), "baseUrl//");

        return str;
    }

    public string GetPrintout()
    {
        // Only the three colour tags used above are removed; any other bracketed text stays in the
        // plain printout.
        return GetPrintoutForUI()
            .Replace("[FF0000]", string.Empty)
            .Replace("[00FF00]", string.Empty)
            .Replace("[FFFFFF]", string.Empty);
    }
}


internal class Authentication : GameAction
{
    public class Logger : LoggerSingleton<Authentication.Logger>
    {
        public Logger()
        {
            SetLoggerName("GlobalLogger.Authentication");
        }
    }

    /// <summary>
    /// With two attempts and a two-second real-time wait, a flow that fails both times ends after
    /// the second wait.
    /// </summary>
    const int MAX_AUTHENTICATION_ATTEMPTS = 2;
    const int AUTHENTICATION_RETRY_WAIT_SEC = 2;

    System.Action onAuthenticaionSuccess;
    System.Action onAuthenticaionFailed;

    bool authenticated = false;
    /// <summary>
    /// attemptsCount is incremented after every attempt whatever its result, so the retry after the
    /// first failure is logged as Attempt#2.
    /// </summary>
    int attemptsCount = 0;

    GameAction operationSequence;

    public Authentication(System.Action onAuthenticaionSuccess,
                           System.Action onAuthenticaionFailed,
                           System.Action onTimeout)
    {
       this.onAuthenticaionSuccess = onAuthenticaionSuccess;
       this.onAuthenticaionFailed = onAuthenticaionFailed;
    }

    public override void Start()
    {
        Logger.Info("CK3 TELBETO: STARTING AUTHENTICATION FLOW.");

        Attempt();
    }

    void Attempt()
    {
        // The sequence runs one attempt, counts it, then branches on authenticated. The success
        // branch invokes the callback and finishes. The else branch waits, then either reports
        // failure at the limit or calls Attempt again, which builds a new sequence in
        // operationSequence. Trace: attempt 1 fails, count 1 is not 2, retry; attempt 2 fails,
        // count 2 equals the limit, failure callback and Finish.
        operationSequence = new ActionSequence(
                new AuthenticationAttempt(onAuthenticaionAttemptSuccess: () => { authenticated = true; },
                                          onAuthenticaionAttemptFailed: null),

                new ActionCall(() => { attemptsCount++; }),

                new ActionConditional(conditionClause: () => { return authenticated; },
                                      thenAction:      new ActionCall(() => { Logger.Info("CK3 TELBETO: SUCCESSED AUTHENTICATION FLOW."); LangUtils.InvokeEvent(onAuthenticaionSuccess); Finish(); }),
                                      elseAction:      new ActionSequence(
                                                                        new ActionDelayRealtimeSec(AUTHENTICATION_RETRY_WAIT_SEC),
                                                                        new ActionCall(() => {
                                                                            if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS)
                                                                            {
                                                                                Logger.Info("CK3 TELBETO: FAILED AUTHENTICATION FLOW.");
                                                                                LangUtils.InvokeEvent(onAuthenticaionFailed);
                                                                                Finish();
                                                                            }
                                                                            else
                                                                            {
                                                                                Logger.Info("CK3 TELBETO: RETRYING AUTHENTICATION ATTEMPT (Attempt#" + (attemptsCount + 1) + ").");
                                                                                Attempt();
                                                                            }
                                                                        })
                                                                        )
                                     )
                );

        operationSequence.Start();
    }

    public override void Terminate()
    {
        base.Terminate();

        // The inner sequence is terminated only when actionState is still Started after
        // base.Terminate.
        if (actionState == ActionState.Started)
        {
            operationSequence.Terminate();
        }
    }

    protected override void Release()
    {
        base.Release();
    }
}


internal class AuthenticationAttempt : GameAction
{
    public class Logger : LoggerSingleton<AuthenticationAttempt.Logger>
    {
        public Logger()
        {
            SetLoggerName("GlobalLogger.AuthenticationAttempt");
        }
    }

    System.Action onAuthenticaionAttemptSuccess;
    System.Action onAuthenticaionAttemptFailed;

    public AuthenticationAttempt(System.Action onAuthenticaionAttemptSuccess,
                                 System.Action onAuthenticaionAttemptFailed)
    {
        this.onAuthenticaionAttemptSuccess = onAuthenticaionAttemptSuccess;
        this.onAuthenticaionAttemptFailed = onAuthenticaionAttemptFailed;
    }

    public override void Start()
    {
        base.Start();

        Logger.Info("CK3 TELBETO: STARTING AUTHENTICATION ATTEMPT.");

        // The outcome arrives later through Handle_AuthenticationResult; the timeout is the one
        // netflow defines for TelbeToAuthenticate.
        Env.telbeto.AttemptAuthentication(Handle_AuthenticationResult, Env.netflow.GetOperationTimeout(OperationCode.TelbeToAuthenticate));
    }

    private void Handle_AuthenticationResult(bool success)
    {
        // Both branches end with Finish, so the enclosing sequence moves on to counting the
        // attempt whatever the result.
        if (!success)
        {
            Logger.Info("CK3 TELBETO: FAILED AUTHENTICATION ATTEMPT.");
            LangUtils.InvokeEvent(onAuthenticaionAttemptFailed);

            Finish();
        }
        else
        {
            Logger.Info("CK3 TELBETO: SUCCESSED AUTHENTICATION ATTEMPT. Player ID: {0}", zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            // The success callback, which sets authenticated in Authentication, runs before the
            // analytics and ads wrappers receive the player id.
            LangUtils.InvokeEvent(onAuthenticaionAttemptSuccess);
            ADebug.Log("DDD: TelbeTo signed in as Player ID: " + zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId + " on " + Env.ids.telbeToEndPoint.ToString().ToUpper());
            AAds_Wrapper.Instance.AAdsInitWithUserId();
			ACS_Wrapper.Instance.SetUserID();
            GWH_Wrapper.Init(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            Finish();
        }
    }

    protected override void Release()
    {
        base.Release();
    }
}
}
