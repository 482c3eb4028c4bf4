/*
 * Runs the boot-time asset-pack sequence as a state machine that advances from the service Update.
 * StartGame stores a callback and enters Start. Each state's entry method runs from StartState,
 * and once it calls CompleteState, the next UpdateState moves on: Start, CollectPacks, then either
 * straight to localization or through inventory and config collection, then Load, then Idle, where
 * the callback runs once. Pack ids gather in a set, so a pack named twice is queued once. Any
 * error reported by the DLC object moves the flow to Error, which has no next state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Services;
using DLC;
using static Zenmetor.AssetBundles.IndexInfo;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class DLCFlow : Service
	{
		enum State
		{
			Error,
			Idle,
			Start,
			CollectPacks,
			CollectPacksForLoading,
			CollectPacksFromInventory,
			CollectPacksLocalization,
			CollectPacksFromConfig,
			Load,
			/// <summary>
			/// Reached only from StartGameAfterSoftRestart, and it leads straight to Idle without
			/// collecting or loading packs.
			/// </summary>
			CheckStatusForUnknown
		}

		public class Logger : LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("DLC.Flow");
			}
		}

		/// <summary>
		/// Reference id of a CommonRef whose value is a comma-separated list of pack ids, read by
		/// GetMandatoryPacksToLoad.
		/// </summary>
		private const string PACKS_COMMON_REF_ID = "packs_to_load";

		State _state = State.Idle;
		/// <summary>
		/// Set by CompleteState and cleared on every state entry. UpdateState advances only while
		/// it is true, so a state that completes from an asynchronous callback moves on at the next
		/// Update.
		/// </summary>
		bool _stateCompleted;

		bool _processLocalizationOnly;

		HashSet<string> _packsToLoad = new HashSet<string>();

		DLC.DLC _dlc;

		Action _onIdleHandler;
		/// <summary>
		/// Empty whenever no pack is loading, which stops UpdateLoading from sending progress.
		/// </summary>
		string _currentLoadingPack = string.Empty;

		public DLCFlow()
		{
			_dlc = new DLC.DLC();
			// Every DLC error, in any state, is routed to OnError.
			_dlc.OnError += OnError;
		}

		public DLC.DLC dlc { get { return _dlc; } }

		/* Public methods */

		public void StartGame(bool processLocalizationOnly, Action onGameStateSequenceCompleted)
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			_processLocalizationOnly = processLocalizationOnly;

			SetState(State.Start);
		}

		public void StartGameAfterSoftRestart(Action onGameStateSequenceCompleted)
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			SetState(State.CheckStatusForUnknown);
		}

		public static IEnumerable<string> GetMandatoryPacksToLoad() {
			// A value of "a,b" yields "a" and "b". Split does not trim, so "a, b" yields " b". A
			// missing ref or a null value gives an empty list.
			CommonRef commonRef = Env.play.reference.Get<CommonRef>( PACKS_COMMON_REF_ID );
			if(null != commonRef) {
				string packsFromConfig = commonRef.value;
				DLCFlow.Logger.Info("Packs to load from config: \"{0}\"", packsFromConfig ?? string.Empty);
				if(null != packsFromConfig) {
					return packsFromConfig.Split(new[]{','});
				}
			}
			return new List<string>();
		}

		/* Service methods */

		public override void Update()
		{
			base.Update();

			UpdateState();
		}

		/* State methods */

		void UpdateState()
		{
			switch(_state)
			{
			// Load is the only state that does per-frame work before the completion check.
			case State.Load: UpdateLoading(); break;
			}

			if(!_stateCompleted)
				return;

			switch(_state)
			{
			case State.Start: SetState(State.CollectPacks); break;
			case State.CollectPacks:
			{
				// A localization-only run skips the inventory and config collection states.
				if(_processLocalizationOnly)
					SetState(State.CollectPacksLocalization);
				else
					SetState(State.CollectPacksForLoading);
			} break;
			case State.CollectPacksForLoading: SetState(State.CollectPacksFromInventory); break;
			case State.CollectPacksFromInventory: SetState(State.CollectPacksFromConfig); break;
			case State.CollectPacksFromConfig: SetState(State.CollectPacksLocalization); break;
			case State.CollectPacksLocalization: SetState(State.Load); break;
			case State.Load: SetState(State.Idle); break;
			case State.CheckStatusForUnknown: SetState(State.Idle); break;

			default: break;
			}
		}

		void SetState(State state)
		{
			_state = state;
			StartState();
		}

		void StartState()
		{
			DLCFlow.Logger.Info("state started -> {0}", _state);
			LoadingLogger.Info("DLCFlow.StartState" + _state);

			// This is cleared before the entry method runs, because that method may call
			// CompleteState synchronously.
			_stateCompleted = false;

			switch(_state)
			{
			case State.Idle: OnIdle(); break;
			case State.Start: Start(); break;
			case State.CollectPacks: CollectPacks(); break;
			case State.CollectPacksForLoading: CollectPacksForLoading(); break;
			case State.CollectPacksFromInventory: CollectPacksFromInventory(); break;
			case State.CollectPacksFromConfig: CollectPacksFromConfig(); break;
			case State.CollectPacksLocalization: CollectPacksLocalization(); break;
			case State.Load: Load(); break;
			case State.CheckStatusForUnknown: CheckStatusForUnknown(); break;

			default: break;
			}
		}

		void CompleteState()
		{
			_stateCompleted = true;

			DLCFlow.Logger.Info("state completed -> {0}", _state);
		}

		/* States */

		void Start()
		{
			CompleteState();
		}

		void CollectPacks()
		{
			GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message((int)ProgressData_Message.STANDART_BOOT_SEQUENCE.COLLECTING_ASSETS, "Collecting packs"));

            IAssetBundlePacksProvider packsProvider = null;

			if(Env.props.Online)
            {
                packsProvider = new ABTestingPacksProvider();
            }
            else
            {
                packsProvider = new ABTestingPacksProviderOffline();
            }

			_dlc.Init(packsProvider);
			CompleteState();
		}

		void CheckStatusForUnknown()
		{
			_dlc.CheckStatusForUnknown(OnCheckStatusComplete);
		}

		void CollectPacksForLoading()
		{
			CompleteState();
		}

		void CollectPacksFromInventory()
		{
        	foreach (string weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				string packId = Env.play.reference.Get<PlayerWeaponRef>(weaponId).pack_id;
				// Only equipped weapons whose reference has a non-empty pack_id contribute a pack.
				if(null != packId && packId.Length > 0)
				{
					DLCFlow.Logger.Info("weapon \"{0}\" in inventory, but it's pack \"{1}\" is not present -> will be loaded", weaponId, packId);
					AddPackToLoad(packId);
				}
			}

			CompleteState();
		}

		void CollectPacksFromConfig()
		{
            foreach (string pack in GetMandatoryPacksToLoad())
            {
				AddPackToLoad(pack);
            }

			CompleteState();
		}

		void CollectPacksLocalization()
		{
			List<PackRef> localization_packs = Env.play.reference.GetAll<PackRef>().FindAll(pack => pack.IsLocalization());

			string currentLocale = Zenmetor.Localization.Strings.Locale;
			PackRef pack_for_current_locale = localization_packs.Find(pack => pack.ContainsLocale(currentLocale));
			if(null == pack_for_current_locale)
			{
				const string defaultLocale = "en";
				DLCFlow.Logger.Warn("Locale \"{0}\" was not found, using default \"{1}\"", currentLocale, defaultLocale);
				// If the current locale has no pack, the pack for "en" is used instead.
				pack_for_current_locale = localization_packs.Find(pack => pack.ContainsLocale(defaultLocale));
			}

			AddPackToLoad(pack_for_current_locale.id);

			CompleteState();
		}

		void Load()
		{
			// The set is copied into a queue so the set itself can be pruned at the end. loadNext
			// passes itself to the DLC object as the completion callback, so loads run one after
			// another. For example, with the set {a, b}, a loads, its callback loads b, and b's
			// callback finds the queue empty.
			Queue<string> packsToLoad = new Queue<string>(_packsToLoad);

			Action loadNext = null;
			loadNext = () => {
				if(packsToLoad.Count > 0)
				{
					string packId = packsToLoad.Dequeue();
					_currentLoadingPack = packId;
					_dlc.Load(packId, loadNext);
				}
				else
				{
					_currentLoadingPack = string.Empty;
					// Packs now up to date are dropped from the set, while any others stay in it
					// for a later run.
					_packsToLoad.RemoveWhere( p => dlc.GetPackStatus(p) == AssetBundlePack.Status.UpToDate );
					OnLoadFromCacheComplete();
				}
			};
			loadNext();
		}

		void UpdateLoading()
		{
			if (!string.IsNullOrEmpty(_currentLoadingPack))
			{
				// Progress is reported only for packs that are not being served from the cache.
				if (!_dlc.IsLoadingFromCache(_currentLoadingPack))
				{
					GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Pack((int)ProgressData_Pack.STANDART_BOOT_SEQUENCE.LOADING_ASSETS, _dlc.GetLoadingProgress(), _currentLoadingPack));
				}
			}
		}

		void AddPackToLoad(string packId)
		{
			_packsToLoad.Add(packId);
		}

		/* Events */
		void OnError(Error error)
		{
			DLCFlow.Logger.Info("error {0} in state {1}", error, _state);

			switch(_state)
			{
			// Only an error during Load shows the retry dialog. Errors in other states just stop
			// the flow.
			case State.Load: OnLoadingError(error); break;

			default: break;
			}

			// Error has no transition in UpdateState, so the flow stays stopped until the retry
			// button calls SetState(State.Start).
			SetState(State.Error);
		}

		void OnLoadingError(Error error)
		{
			LoadingScreen.HideImmediately();
			StandardDialog.CreateWithButton("DLC status", error == Error.DiskOutOfFreeSpace ? "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN." : "Error during bundles loading", () => {
				// A retry reruns every collection state. Pack ids still in the set from the
				// earlier attempt are kept.
				SetState(State.Start);
				LoadingScreen.ShowBootLoading();
			}, "RETRY");
		}

		void OnCheckStatusComplete()
		{
			CompleteState();
		}

		void OnLoadFromCacheComplete()
		{
			CompleteState();
		}

		void OnLoadComplete()
		{
			CompleteState();
		}

		void OnIdle()
		{
			if(_onIdleHandler != null)
			{
				_onIdleHandler();
				// The handler is cleared after it runs so that a later entry into Idle does not
				// call it again.
				_onIdleHandler = null;
			}
		}
	}
}
