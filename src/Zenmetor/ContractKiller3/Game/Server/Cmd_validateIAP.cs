using System;
using Zenmetor.Localization;
using Zenmetor.JSON;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_validateIAP : Cmd
	{
		public class Request : CmdRequest
		{
			/// <summary>
			/// The wire name differs from the class name, so a search for validateIAP will not find
			/// it.
			/// </summary>
			public string command = "IAPValidate";
			public Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public string ticket; /** Transaction receipt */
				public string productId;
			}
		}

		public class Response
		{
			public bool shouldFinalize;
			public string payload;
		}

		/// <summary>
		/// Set once finalize has been called; guards against finalizing the same transaction twice.
		/// </summary>
		public bool transactionFinalized = false;

		/// This field is directly supplied by Zenmetor IAPS library for public use
		/// If this field is null IAPS library does not manage transactions which makes user
		/// purchase looses on application restart or device reset.
		public string associatedProductId;

		/// <summary>
		/// Set by HandleError for the listed codes; this class never resets it.
		/// </summary>
		public bool transactionRejected = false;

		/// This field is directly supplied by Zenmetor IAPS library for public use
		/// If this field is null IAPS library does not manage transactions which makes user
		/// purchase looses on application restart or device reset.
		public string associatedTransactionId;

		public Action<Response> OnResponse;

		/// <summary>
		/// Product and transaction ids are kept apart from args, because finalization needs them
		/// after the reply.
		/// </summary>
		public Cmd_validateIAP(Request.Parameters args, string productId, string transactionId)
		{
			associatedProductId = productId;
			associatedTransactionId = transactionId;
			BuildRequest(new Request { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}


		public override string GetStatusMessage()
		{
			return Strings.GetParticularString("Message when game requesting server to validate IAP purchase",
				"LID_YOUR_PURCHASE_IS_BEING_PROCESSED");
		}

		protected override void HandleSucceed(CustomGameServerMessageResponse response)
		{
			base.HandleSucceed(response);
			LoggerSingleton<GlobalLogger>.Warn("Cmd_validateIAP.HandleSucceed, Response: {0}", response.ToString());

			// Finalize successful transaction
			if (!transactionFinalized &&
			    /* There is no sense to finalize this transaction if original transaction information missed */
			    Env.iaps != null)
			{
				// Runs at most once per command: transactionFinalized blocks a second call, and a
				// null Env.iaps leaves it false so a later handler may still finalize.
				LoggerSingleton<GlobalLogger>.Info("IAPS: Finalizing succesfully valiadated transaction");
				Env.iaps.FinalizeServerValidationForProduct(associatedProductId, associatedTransactionId);

				transactionFinalized = true;
			}
		}

		protected override void HandleError(CustomGameServerMessageResponse response)
		{
			base.HandleError(response);

			LoggerSingleton<GlobalLogger>.Error("Cmd_validateIAP.HandleError, Response: {0}", response.ToString());

			//Handle specific error codes
			switch (response.errorType)
			{
				// Both consumed codes end the same way as a rejection.
				case ErrorType.ALREADY_CONSUMED:
				case ErrorType.IAP_ALREADY_CONSUMED: //Incorrect error type, better to ignore it case
					LoggerSingleton<GlobalLogger>.Info("IAPS: Transaction is already consumed by server");
					// Mark transaction as rejected
					transactionRejected = true;

					// Finalize map transaction to avoid endless restores
					if (!transactionFinalized)
					{
						LoggerSingleton<GlobalLogger>.Info("IAPS: Finalize already consumed transaction");
						// If Env.iaps is null the flag stays false, so a later call can still
						// finalize.
						if (Env.iaps != null)
						{
							Env.iaps.FinalizeServerValidationForProduct(associatedProductId,
								associatedTransactionId);
							transactionFinalized = true;
						}
					}
					break;
				// Only the codes listed in this switch are final: they mark the transaction
				// rejected and finalize it. Any other error type leaves both flags false and the
				// transaction unfinalized.
				case ErrorType.RECEIPT_NOT_FOUND:
				case ErrorType.BAD_PLAYER_ID:
				case ErrorType.UNKNOWN_PRODUCT:
				case ErrorType.NOT_VALID:
				case ErrorType.DECODE_FAILED:
				case ErrorType.BAD_BID:
				case ErrorType.RETRIEVED_BID_MISMATCH:
				case ErrorType.VERIFY_EXCEPTION:
				case ErrorType.RETRIEVED_PLAYER_MISMATCH:
					LoggerSingleton<GlobalLogger>.Info("IAPS: Transaction rejected by server");
					// Mark transaction as rejected
					transactionRejected = true;

					// Finalize map transaction to avoid endless restores
					if (!transactionFinalized)
					{
						LoggerSingleton<GlobalLogger>.Info("IAPS: Finalize rejected transaction");
						if (Env.iaps != null)
						{
							Env.iaps.FinalizeServerValidationForProduct(associatedProductId,
								associatedTransactionId);
							transactionFinalized = true;
						}
					}
					break;
			}
		}

		protected override object BuildResponse(string response)
		{
			object callResult = Zenmetor.JSON.JSONCodec.Decode<Response>(response);
			return callResult;
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Response)response);
		}

		/// <summary>
		/// Fallback reply is an empty Response: shouldFinalize is false and payload is null.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Response());
		}
    };
}
