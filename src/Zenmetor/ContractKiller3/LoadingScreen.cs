/*
 * Manages one loading screen at a time: static Show methods instantiate a prefab, keep it across
 * scene loads and store a start-loading callback, and HideImmediately destroys it. Each frame the
 * screen runs that callback once IsReadyToLoad allows, and periodically picks a weighted random
 * hint that fits the current mission. Progress reaches subclasses through OnProgress while the
 * screen is subscribed to LoadingProgressMessage. LoadComplete forwards to the current screen, or
 * sends LevelLoadedMessage when none is shown.
 */
using System;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class LoadingScreen : MonoBehaviour, LoadingProgressMessage.ISubscriber
    {
        /// <summary>
        /// Determines, whether app was loaded via boot or in usual way
        /// </summary>
        public static bool bootLoading { get; private set; }

        /// <summary>
        /// Looked up once at class initialisation; Unity returns -1 when no layer with that name
        /// exists.
        /// </summary>
        public static int LoadingLayer = LayerMask.NameToLayer("Loading");

        private LoadingHintRef _loadingHint;
        private float _timeSinceLastHint;

        private System.Action _onStartLoading;

        /// <summary>
        /// The only live screen; Show ignores further requests until HideImmediately clears it.
        /// </summary>
        private static LoadingScreen _instance;

        public static void ShowDefaultLoading()
        {
            Show("Loading/Prefabs/DefaultLoadingScreen", null);
        }

        public static void ShowBootLoading(string startMessage = null)
        {
            if (!AJavaTools.Properties.IsBuildAmazon() && CustomAndroidUtils.Instance != null && !CustomAndroidUtils.isGameLoaded)
            {
                Debug.Log("PXN: (CustomAndroidUtils.Instance != null)");
                CustomAndroidUtils.Instance.PostIntroInit();
            }

            // Set before Show so a later strategy can detect the boot screen and replace it; only
            // HideImmediately clears it.
            bootLoading = true;
            Show("Loading/Prefabs/BootLoadingScreen",
                 delegate
                 {
                     // Runs from Update once the screen is ready, sending step 0 with zero step
                     // progress and the start message.
                     GameMessenger.Get<LoadingProgressMessage>().Send(new ProgressData_Message(0, startMessage));
                 });
        }

        public static void ShowGameplayLoading(System.Action onStartLoading)
        {
            Show("Loading/Prefabs/GameplayLoadingScreen", onStartLoading);
        }

        public static void ShowTutorial(System.Action onStartLoading)
        {
            Show("Loading/Prefabs/TutorialLoadingScreen", onStartLoading);
        }

        public static void Hide()
        {
            HideImmediately();
        }

        public static void HideImmediately()
        {
            // Cleared even when no screen exists.
            bootLoading = false;

            if (_instance == null)
            {
                return;
            }

            Destroy(_instance.gameObject);
            _instance = null;
        }

        /// <summary>
        /// With no screen shown, the callback itself is not invoked; a non-null callback instead
        /// triggers LevelLoadedMessage.
        /// </summary>
        public static void LoadComplete(Action OnScreenSkipped)
        {
            if (_instance != null)
            {
                _instance.OnLoadComplete(OnScreenSkipped);
            }
            else if (OnScreenSkipped != null)
            {
                GameMessenger.Get<LevelLoadedMessage>().Send();
            }
        }

        public static void Show(string screenPrefab, System.Action onStartLoading)
        {
            // Besides the assertion, the check below returns without replacing the existing
            // screen, so a second Show is dropped together with its callback.
            Assertion.Check(_instance == null, "Loading screen duplicate initialization");

            if (_instance != null)
            {
                return;
            }

            _instance = Utils.LoadAndInstantiate(screenPrefab).GetComponent<LoadingScreen>();
            _instance._onStartLoading = onStartLoading;
            // Keeps the screen alive while a new scene replaces the current one.
            DontDestroyOnLoad(_instance.gameObject);
        }

        public abstract void OnLoadComplete(Action onScreenSkipped);
        public virtual void OnNewLoadingHint(LoadingHintRef loadingHint)
        {

        }
        public virtual bool IsReadyToLoad()
        {
            return true;
        }

        protected virtual void Start()
        {
            GameMessenger.Get<LoadingProgressMessage>().Subscribe(this);
        }

        protected virtual void OnDestroy()
        {
            GameMessenger.Get<LoadingProgressMessage>().Unsubscribe(this);
        }

        protected virtual void Update()
        {
            // Runs the stored callback at most once; clearing it right after makes later frames
            // skip it.
            if (IsReadyToLoad() && _onStartLoading != null)
            {
                _onStartLoading();
                _onStartLoading = null;
            }

            _timeSinceLastHint += RealTime.deltaTime;

            // Keeps a hint for 6 seconds: at 4 s elapsed it returns, at 6.1 s a new one is chosen.
            // Until a first hint exists, it tries every frame.
            if (_loadingHint != null && _timeSinceLastHint <= 6.0f)  return;
            if (!Env.flags.Has(EnvFlags.GameStarted)) return;

            var hintPairs = Env.play.reference.GetAll<LoadingHintRef>().Where(h => IsHintForCurrentMission(h)).ToDictionary(h => h, h => h.weight);
            // With no matching hint the timer is not reset, so the search repeats every frame.
            if (hintPairs.Count <= 0) return;

            _loadingHint = hintPairs.GetRandomByWeights();
            _timeSinceLastHint = 0.0f;
            OnNewLoadingHint(_loadingHint);
        }

        /// <summary>
        /// Subscriber callback; forwards to OnProgress, which is empty in this class.
        /// </summary>
        public void OnLoadingProgress(ProgressData data)
        {
            OnProgress(data);
        }

        protected virtual void OnProgress(ProgressData data)
        {
        }

        /// <summary>
        /// Each criterion is checked independently; a hint that sets a mission type, distance type
        /// or objective is rejected when no mission is set. The distance check looks only at
        /// Weapon1 of the first wave set, and unlisted enum values pass.
        /// </summary>
        private bool IsHintForCurrentMission(LoadingHintRef hint)
        {
            switch (hint.mission_type)
            {
                case LoadingHintRef.MissionType.PVE:
                    if (PrototypeGame.Mission == null || PrototypeGame.Mission.IsPVP) return false;
                    break;

                case LoadingHintRef.MissionType.PVP:
                    if (PrototypeGame.Mission == null || !PrototypeGame.Mission.IsPVP) return false;
                    break;
            }

            switch (hint.mission_distance_type)
            {
                case LoadingHintRef.MissionDistanceType.Assault:
                    if (PrototypeGame.Mission == null ||
                        PrototypeGame.Mission.Ref == null ||
                        PrototypeGame.Mission.Ref.room_wave_sets.First().Weapon1 != WeaponType.Assault) return false;
                    break;

                case LoadingHintRef.MissionDistanceType.Sniper:
                    if (PrototypeGame.Mission == null ||
                        PrototypeGame.Mission.Ref == null ||
                        PrototypeGame.Mission.Ref.room_wave_sets.First().Weapon1 != WeaponType.Sniper) return false;
                    break;
            }

            if (hint.mission_objective_parsed.HasValue)
            {
                if (PrototypeGame.Mission == null ||
                    PrototypeGame.Mission.Ref == null ||
                    PrototypeGame.Mission.Ref.objective != hint.mission_objective_parsed.Value) return false;
            }

            return true;
        }
    }
}
