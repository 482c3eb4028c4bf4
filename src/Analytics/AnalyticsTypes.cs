/*
 * Holds the shared vocabulary of the analytics layer. It has enums for ad partners, economy
 * transaction kinds and sink reasons, and two plain structs that carry the details of an economy
 * event or an in-app purchase. It also declares the contract an analytics backend implements. The
 * contexts are structs, so each one is copied when it is passed on.
 */
using System.Collections.Generic;

namespace Analytics
{
	public enum AD_Partners
	{
		NONE = 0,
		ADCOLONY = 1,
		FLURRYADS = 2,
	}

	/// <summary>
	/// All fields are public and uninitialised, so a default instance has null strings, zero
	/// amounts and the zero member of each enum field.
	/// </summary>
	public struct EconomyContext
	{
		public Zenmetor.ContractKiller3.Model.StoreItemRef itemRef;
		public Zenmetor.ContractKiller3.Game.Server.CurrencySource currencySource;
		public string sourceName;
		public string itemId;
		public int itemAmount;
		public string itemCategoryId;
		public Zenmetor.ContractKiller3.Model.CountableItem.Type currencyType;
		public int currencyAmount;
	}

	public enum EconomyTransaction
	{
		ReceiveItem = 0,
		ReceiveCurrency = 1,
		SpendCurrency = 2,
		SpendItem = 3,
		UseItem = 4,
	}

	public struct IAPContext
	{
		public Zenmetor.ContractKiller3.Model.IAPRef iap;
		public Origin origin;
		public string transactionId;
		public int failCode;
		/// <summary>
		/// failed marks the outcome and failCode carries the code. A default context reads as not
		/// failed with code 0.
		/// </summary>
		public bool failed;

		public enum Origin
		{
			GAME = 0,
			STORE = 1,
		}
	}

	public interface IAnalyticSender
	{
		bool enabled { get; set; }
		void LoadFromConfigs(Services.DCPGetEnvironment.Result result);
		string GetIds();
		void Init();
		void TrackRevenue(int level, int priceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, string> userData);
		void LogEvent(string st1, string st2, string st3, string name, int? value, int? level);
		/// <summary>
		/// Same as the overload above, but it also carries a key/value map of extra event data.
		/// </summary>
		void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data);
	}

	public enum SINK_REASON
	{
		DEFENSE_FAILURE = 0,
		PVP_OPPONENT = 1,
		SC_CONVERSION = 2,
		TC_CONVERSION = 3,
	}
}
